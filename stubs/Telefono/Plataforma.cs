// Stand-in for the Forms platform of an Android device (the host's part): main-thread calls go
// to the phone's single-threaded loop, the isolated store is a folder, and an opened address is
// printed. Nothing is rendered or downloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telefono
{
    /// <summary>
    /// The phone's main thread: posted work waits in a queue until Vaciar runs it; an exception
    /// from an async handler is printed instead of ending the program.
    /// </summary>
    public class Bucle : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> cola = new Queue<(SendOrPostCallback, object)>();

        /// <summary>
        /// The base SynchronizationContext hands posted work to the thread pool at once; here no
        /// thread is started, and the work only runs when Vaciar is called.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (cola) cola.Enqueue((d, state));
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public void Vaciar()
        {
            while (true)
            {
                (SendOrPostCallback d, object state) trabajo;
                lock (cola)
                {
                    if (cola.Count == 0) return;
                    trabajo = cola.Dequeue();
                }
                try { trabajo.d(trabajo.state); }
                catch (Exception ex) { Dispositivo.Mostrar("[error] " + ex.Message); }
            }
        }
    }

    class Plataforma : IPlatformServices
    {
        readonly Bucle bucle;
        public Plataforma(Bucle bucle) { this.bucle = bucle; }

        public bool IsInvokeRequired => SynchronizationContext.Current != bucle;
        public void BeginInvokeOnMainThread(Action action) => bucle.Post(_ => action(), null);
        public Ticker CreateTicker() => new Reloj();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every named font size is 14 here; on a device each NamedSize maps to its own size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Almacen(Path.Combine(Dispositivo.Datos, "isostore"));
        public void OpenUriAction(Uri uri) => Dispositivo.Abrir(uri.ToString());
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer reloj = null;
            // Ticks are only posted to the loop, so a callback runs when the next command drains
            // it, not when its interval elapses, and several ticks can run together.
            reloj = new Timer(_ => bucle.Post(__ => { if (!callback()) reloj.Dispose(); }, null), null, interval, interval);
        }
        public string RuntimePlatform => Device.Android;
        public void QuitApplication() => Dispositivo.Terminar();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        class Reloj : Ticker
        {
            /// <summary>
            /// The ticker never fires, so Forms animations do not advance.
            /// </summary>
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    /// <summary>
    /// The application's isolated store, a folder of the phone.
    /// </summary>
    class Almacen : IIsolatedStorageFile
    {
        readonly string raiz;
        public Almacen(string raiz) { this.raiz = raiz; Directory.CreateDirectory(raiz); }
        string Ruta(string path) => Path.Combine(raiz, path.TrimStart('/'));

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Ruta(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Ruta(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Ruta(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Ruta(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Ruta(path), mode, access, share));
    }

    class Recursos : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
