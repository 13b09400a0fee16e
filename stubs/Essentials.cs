// Stand-in for Xamarin.Essentials (SecureStorage, Launcher), whose package throws off-device:
// secure storage is a file in the phone's private folder that lasts between starts, and an
// opened address is handed to the phone, which prints it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Stubs;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string Archivo => Path.Combine(Dispositivo.Datos, "securestorage");

        static Dictionary<string, string> Leer() => File.Exists(Archivo)
            ? File.ReadAllLines(Archivo).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key) => Task.FromResult(Leer().TryGetValue(key, out var v) ? v : null);

        public static Task SetAsync(string key, string value)
        {
            var valores = Leer();
            valores[key] = value;
            Directory.CreateDirectory(Dispositivo.Datos);
            File.WriteAllLines(Archivo, valores.Select(p => p.Key + "=" + p.Value));
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Dispositivo.Abrir(uri.ToString());
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.OpenWhatsApp
{
    // Stand-in for Xamarin.Forms.OpenWhatsApp: WhatsApp is a host program, so the chat address
    // is handed to the phone, which prints it.
    public static class Chat
    {
        public static void Open(string number, string message) => Dispositivo.Abrir("https://wa.me/" + number + "?text=" + message);
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    // Stand-in for Xamarin.CommunityToolkit's initializer: nothing of the toolkit is used.
    public static class XCT
    {
        public static void Init() { }
    }
}
