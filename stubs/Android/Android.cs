// Stand-in for the Android device API that the app calls: toasts print on the phone's console,
// and killing the app's process ends the stand-in phone.
using Stubs;

namespace Android.Content
{
    public class Context { }
}

namespace Android.App
{
    public class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        readonly string texto;
        Toast(string texto) { this.texto = texto; }
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Dispositivo.Mostrar("[toast] " + texto);
    }
}

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        public static void KillProcess(int pid) => Dispositivo.Terminar();
    }
}
