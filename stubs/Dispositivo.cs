// Stand-in: the bridge between the device stand-ins below and the stand-in phone (Telefono).
// The phone sets these; each stand-in prints through Mostrar and asks the next input line
// through Preguntar.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Stubs
{
    public static class Dispositivo
    {
        public static Action<string> Mostrar = Console.WriteLine;
        public static Func<string, Task<string>> Preguntar = p => { Console.WriteLine(p); return Task.FromResult(Console.ReadLine()); };
        public static Action Terminar = () => Environment.Exit(0);
        /// <summary>The app's private folder on the device (secure storage lives here).</summary>
        public static string Datos = "/data/data/com.companyname.valratra/files";
        public const string Imagenes = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures";

        public static void Abrir(string direccion) => Mostrar("[abre] " + direccion);
    }
}
