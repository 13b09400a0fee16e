/*
 * Holds the program's shared state in static fields and chooses which database server to use.
 * settings pings the principal address, then the secondary, and builds connectionStringAux for the
 * first one that answers, recording the choice in ipConexion; it never sets connectionString.
 * settings2 and SQLConnection both build connections from connectionString, so it must be set
 * before either is called. Pages pass values to one another through these fields, as Clientes does
 * with idcliente, nombrebuscarc and vieneCliInv before opening the next page.
 */
using MySqlConnector;
using System;
using System.IO;
using System.Net.NetworkInformation;
namespace ValraTra
{
    public class Funciones
    {
        /// <summary>
        /// Read by settings2, SQLConnection and the pages; settings fills only connectionStringAux,
        /// not this field.
        /// </summary>
        public static string connectionString;
        public static string connectionStringAux;
        public static MySqlConnection conexion = new MySqlConnection();
        public static MySqlConnection conexionaux = new MySqlConnection();
        public static MySqlCommand comando = new MySqlCommand();
        public static MySqlCommand comandoaux = new MySqlCommand();
        public static MySqlDataReader reader;
        public static MySqlDataReader readeraux;
        public static string ci;
        /// <summary>
        /// Flags like this hold the text "SI" or "NO" rather than a bool; Clientes sets this one to
        /// "SI" each time it goes back to FacturaVenta.
        /// </summary>
        public static string vieneCliInv ="NO";
        public static string ipAddress = "";
        public static string idhoja;
        public static string idcotizacion;
        public static string rutaevidencia;
        public static string idac;
        public static string buscardexId = "NO";
        public static string nombreac;
        public static string fechacac;
        public static string fechamac;
        public static string detalleac;
        public static string nombrebuscarac;
        public static string idcliente;
        public static string nombrebuscarc;
        public static string vieneMenuVenta = "NO";
        public static int idabuscar= 0;
        public static string nombrecodbuscar;
        public static string fechabuscar;
        public static int numeroMesa =0;
        public static string ipPrincipal;
        public static string ipSecundaria;
        /// <summary>
        /// 1 when the principal server answered the ping, 0 when only the secondary did; unchanged
        /// when neither answers.
        /// </summary>
        public static int ipConexion;

        /// <summary>
        /// Being async void, it cannot be awaited, so a connection string may not yet be chosen
        /// when the call returns; errors are caught here instead of reaching the caller.
        /// </summary>
        public static async void settings()
        {
            try
            {
                // The settings VALRATRA_IP_PRINCIPAL and VALRATRA_IP_SECUNDARIA come first; the
                // written addresses are the fallback.
                ipPrincipal = Environment.GetEnvironmentVariable("VALRATRA_IP_PRINCIPAL") ?? "203.0.113.10";
                ipSecundaria = Environment.GetEnvironmentVariable("VALRATRA_IP_SECUNDARIA") ?? "203.0.113.20";
                if (PingHost(ipPrincipal)) // verifica conexion
                {
                    ipConexion = 1;
                    connectionStringAux = "Server=" + ipPrincipal + ";Database=daldaren;Uid=app;Pwd=<password>;port=3306";
                }
                else
                {
                    if (PingHost(ipSecundaria)) // verifica conexion
                    {
                        ipConexion = 0;
                        connectionStringAux = "Server=" + ipSecundaria + ";Database=daldaren;Uid=app;Pwd=<password>;port=3306";
                    }
                    else
                    {
                        // Both pings failed, so connectionStringAux and ipConexion keep whatever
                        // they held before.
                        await DisplayAlert("DALDAREN APP", "Servidor sin Conexion", "Aceptar");
                    }
                }
            }
            catch (Exception ex)
            {
                // There may be no page for an alert yet: the error shows as a toast.
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message.ToString(), Android.Widget.ToastLength.Long).Show();
            }
        }

        public static bool PingHost(string ipAddress)
        {
            bool pingable = false;
            try
            {
                using (Ping pinger = new Ping())
                {
                    // Blocks the calling thread until a reply arrives or the default timeout
                    // passes.
                    PingReply reply = pinger.Send(ipAddress);
                    if (reply.Status == IPStatus.Success)
                    {
                        pingable = true;
                    }
                }
            }
            catch (PingException)
            {

            }
            // Any status other than Success, or a PingException, gives false; other exceptions are
            // not caught here.
            return pingable;
        }

        private static System.Threading.Tasks.Task DisplayAlert(string title, string message, string cancel)
        {
            // Needs Application.Current.MainPage to be set, or this throws, which settings turns
            // into a toast.
            return Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public static void settings2()
        {
            conexion = new MySqlConnection(connectionString);
            // Only builds conexion from connectionString; it stays closed until a user of it opens
            // it.
            conexion.Close();
        }
        /// <summary>
        /// After an insert, the photo folder of the predicted id (carpeta + idPrevisto) follows the
        /// id that the insert gave, which is returned as text.
        /// </summary>
        public static string MoverCarpetaEvidencia(string carpeta, string idPrevisto, object idguardado)
        {
            string idGuardado = Convert.ToString(idguardado);
            if (idGuardado != idPrevisto)
            {
                // A folder that an earlier visit left under the saved id holds none of this
                // record's photos: it is deleted, as a page load does for the predicted id.
                if (Directory.Exists(carpeta + idGuardado)) Directory.Delete(carpeta + idGuardado, true);
                // Example: carpeta "fotos/", idPrevisto "15", insert gave 17: an old fotos/17 is
                // deleted, fotos/15 becomes fotos/17, and "17" is returned. With equal ids nothing
                // on disk changes.
                if (Directory.Exists(carpeta + idPrevisto)) Directory.Move(carpeta + idPrevisto, carpeta + idGuardado);
            }
            return idGuardado;
        }
        public static MySqlConnection SQLConnection()
        {
            MySqlConnection connection = new MySqlConnection(connectionString.ToString());
            // Returns an already open connection that the caller owns and must close or dispose;
            // throws if connectionString is null.
            connection.Open();
            return connection;
        }
    }
}
