using System;
using System.IO;
using System.Linq;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValraTra.Tests
{
    /// <summary>
    /// Drives the stand-in phone with typed commands and reads what it printed and the rows.
    /// Each phone starts from a fresh database and its own stored device id.
    /// </summary>
    public sealed class Movil
    {
        public const string Conexion = "Server=127.0.0.1;Database=daldaren;Uid=app;Pwd=<password>;port=3306";
        /// <summary>A connection string whose server does not answer: the database is unreachable.</summary>
        public const string SinServidor = "Server=127.0.0.1;Database=daldaren;Uid=app;Pwd=<password>;port=1";
        public const string Cedula = "0102030405";
        public const string Imagenes = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures";
        static readonly string Esquema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../db/daldaren.sql"));

        readonly StringWriter salida = new StringWriter();
        public readonly string Datos;
        public Telefono.Telefono Telefono { get; }

        Movil(string datos)
        {
            Datos = datos;
            Telefono = new Telefono.Telefono(salida, datos);
        }

        static string Preparar(string sqlDatos)
        {
            Environment.SetEnvironmentVariable("VALRATRA_IP_PRINCIPAL", "127.0.0.1");
            Environment.SetEnvironmentVariable("VALRATRA_IP_SECUNDARIA", "127.0.0.1");
            Directory.SetCurrentDirectory("/");
            if (Directory.Exists(Imagenes)) Directory.Delete(Imagenes, true);
            Sql(Esquema + sqlDatos);
            return Directory.CreateTempSubdirectory("valratra").FullName;
        }

        /// <summary>A new phone on Login, with the schema's rows and the given ones.</summary>
        public static Movil Nuevo(string sqlDatos = "") => new Movil(Preparar(sqlDatos));

        /// <summary>A phone whose stored device id logs the demo user in at once, on Seleccionar.</summary>
        public static Movil EnMenu(string sqlDatos = "")
        {
            var datos = Preparar(sqlDatos + "UPDATE settingsapp SET serial='prueba';");
            File.WriteAllText(Path.Combine(datos, "securestorage"), "DeviceId=prueba\n");
            return new Movil(datos);
        }

        /// <summary>Runs the lines as typed and returns what the phone printed meanwhile.</summary>
        public string Ejecutar(params string[] lineas)
        {
            int desde = salida.GetStringBuilder().Length;
            foreach (var linea in lineas)
                Telefono.Ejecutar(linea);
            return salida.ToString().Substring(desde);
        }

        public string Todo => salida.ToString();
        public Xamarin.Forms.Page Pagina => Telefono.Pagina;

        public static object Valor(string sql, params (string, object)[] parametros)
        {
            using var conexion = new MySqlConnection(Conexion);
            conexion.Open();
            using var comando = new MySqlCommand(sql, conexion);
            foreach (var (nombre, valor) in parametros) comando.Parameters.AddWithValue(nombre, valor);
            return comando.ExecuteScalar();
        }

        public static long Numero(string sql, params (string, object)[] parametros) => Convert.ToInt64(Valor(sql, parametros));

        public static void Sql(string sql, params (string, object)[] parametros) => Valor(sql, parametros);

        /// <summary>A small image file to hand to the camera or the gallery.</summary>
        public static string Foto(string nombre = "foto.jpg")
        {
            var ruta = Path.Combine(Path.GetTempPath(), nombre);
            File.WriteAllBytes(ruta, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            return ruta;
        }
    }
}
