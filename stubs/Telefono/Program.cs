// Starts the stand-in phone: one command a line from the keyboard or a piped file.
using System;
using System.IO;

namespace Telefono
{
    static class Program
    {
        static void Main()
        {
            // An Android app starts in /, and two gallery paths of the app are relative.
            Directory.SetCurrentDirectory("/");
            var telefono = new Telefono(Console.Out, Environment.GetEnvironmentVariable("VALRATRA_DATOS") ?? Stubs.Dispositivo.Datos);
            string linea;
            while (!telefono.Terminado && (linea = Console.ReadLine()) != null)
                telefono.Ejecutar(linea);
        }
    }
}
