/*
 * Shows one client-note record from the apuntesclientes table, chosen by Funciones.idac, and lets
 * the user edit its detail text, append scanned barcode or QR values to it, and share it over
 * WhatsApp. The constructor loads the record through cargarinfo, which fills the labels and then
 * runs an evidence count query. The edit button toggles the detail editor between editable and
 * read-only, and leaving edit mode writes the text back through guardar. Each database method
 * opens its own connection from Funciones.connectionString and catches its errors, showing them as
 * a short Android toast or an alert.
 */
using System;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MySqlConnector;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ZXing.Mobile;
using ZXing;
using Android.Widget;
using Android.App;
using Xamarin.Forms.OpenWhatsApp;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MostraAcliente : ContentPage
    {
        #region PARAMETERS
        /// <summary>
        /// Shared by every database method here; each one overwrites it with its own SQL just
        /// before building a command.
        /// </summary>
        String query;

        #endregion
        #region FUNCIONES INICIO
        public MostraAcliente()
        {
            InitializeComponent();
            // Loading runs inside the constructor, so the labels are filled before the page is
            // pushed; when no row is found, the controls keep their XAML values.
            cargarinfo(); 

        }
        private void bteditar(object sender, EventArgs e)
        {
            try
            {

                // A writable editor means the user is already editing, so this press is the save
                // step; otherwise the press starts an edit session.
                if (detalleac.IsReadOnly == false)
                {
                    detalleac.IsReadOnly = true;
                    var uriImageSource = new UriImageSource
                    {
                        Uri = new Uri("https://media.example/valratrai/editar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(300)
                    };
                    // Scanning is only enabled while editing, so a scan cannot append to a
                    // read-only detail.
                    btqr.IsEnabled = false;
                    edit.ImageSource = uriImageSource;
                    // Runs after the editor is locked; if the update fails, a toast appears and
                    // the edited text remains on screen but not in the database.
                    guardar();
                }
                else
                {
                    btqr.IsEnabled = true;
                    detalleac.IsReadOnly = false;
                    detalleac.Focus();
                    // Starting an edit appends a blank line and then a line holding the device
                    // time as ***yyyy-MM-dd HH:mm***. These stamp lines become part of the text
                    // that guardar saves.
                    detalleac.Text += Environment.NewLine;
                    detalleac.Text += Environment.NewLine + "***" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "***";
                    detalleac.Text += Environment.NewLine;
                    var uriImageSource = new UriImageSource
                    {
                        Uri = new Uri("https://media.example/valratrai/guardar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1)
                    };
                    edit.ImageSource = uriImageSource;
                }


            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());

            }
        }


        #endregion
        #region FUNCIONES CLASES
        private void guardar()
        {
            try
            {

                    using (var conexion = new MySqlConnection(Funciones.connectionString))
                    {
                        conexion.Open();
                        // The modification time comes from the device clock, formatted yyyy-MM-dd
                        // HH:mm:ss, while the detail and id are bound as parameters.
                        query = "UPDATE apuntesclientes set detalle=@detalle,fechamodificacion= '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where id=@id";

                          var command = new MySqlCommand(query, conexion);
                        command.Parameters.AddWithValue("@detalle", detalleac.Text);
                        // The id is taken from the label that cargarinfo filled. If no row has
                        // that id, ExecuteNonQuery updates zero rows and raises no error.
                        command.Parameters.AddWithValue("@id", id.Text);
                        command.ExecuteNonQuery();
                    

                    }
                    return;
                

            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());

            }
        }
        private async void agregarqr(object sender, EventArgs e)
        {
            try
            {

                var scanner = new MobileBarcodeScanner();
                scanner.TopText = "Lectura Codigo Barra/QR";
                scanner.BottomText = "Agregar Serial";
                // Scan awaits the camera screen and returns null when the user cancels or no code
                // is read.
                var result = await scanner.Scan();

                if (result != null)
                {

                    // The first value goes in without a leading line break, and each later value
                    // starts a new line. For example, an empty detail plus a scan of "A1" gives
                    // "A1", and a second scan of "B2" then gives "A1", a line break, and "B2".
                    if (string.IsNullOrEmpty(detalleac.Text))
                    {
                        detalleac.Text += result.Text;

                    }
                    else
                    {
                        detalleac.Text += Environment.NewLine + result.Text;

                    }

                }
                else
                {
                    MostrarMensajeTemporal("Escaneo cancelado o fallido.");
                }

            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message);

            }
        }
        private async void whatss(object sender, EventArgs e)
        {
            try
            {
                // DisplayPromptAsync returns null when the prompt is cancelled, which skips the
                // send entirely.
                var phone = await DisplayPromptAsync("Número de teléfono", "Ingrese el número de teléfono:", keyboard: Keyboard.Telephone);
                if (phone != null)
                {
                    string contacto = "Apunte Cliente: " + nombre.Text;

                    string urlWhatsapp = $"https://wa.me/593990000000?text={Uri.EscapeDataString(contacto)}";
                    // Only inputs exactly 10 characters long are sent; any other length does
                    // nothing and shows no message.
                    if (phone.Length == 10)
                    {
                        if (!string.IsNullOrEmpty(phone.ToString()))
                        {
                            // Drops the first character and prefixes 593. For example,
                            // "0991234567" becomes "593991234567".
                            string numeroTelefono = "593" + phone.Substring(1);
                            string mensaje = "ApunteCliente\n\n"
                                           + "*ID: " + id.Text
                                           + "\n*Nombre: " + nombre.Text
                                           + "\n*Detalle: " + detalleac.Text
                                           + "\n**Contacto:\n" + urlWhatsapp;

                            Chat.Open(numeroTelefono, Uri.EscapeDataString(mensaje));


                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // Errors here use the modal alert, not the toast used by the edit and scan
                // handlers.
                MostrarMensaje(ex.Message);
            }

        }
       
        public void cargarinfo()
        {
            try
            {
                using (var conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    query = "select id,nombre,detalle,fechacreacion,fechamodificacion" +
                            " from apuntesclientes where id = @id";
                    var consulta = new MySqlCommand(query, conexion);
                    consulta.Parameters.AddWithValue("@id", Funciones.idac);
                    using (var reader = consulta.ExecuteReader())
                    {
                        // Because of the return below, only the first matching row is used.
                        while (reader.Read())
                        {
                            id.Text = reader.GetInt32(0).ToString();
                            nombre.Text = reader.GetString(1);
                            if (reader.IsDBNull(2))
                            {
                                detalleac.Text = "";
                            }
                            else
                            {
                                // Literal backslash-n pairs stored in the column become real line
                                // breaks for display. guardar later writes the text back with
                                // those real line breaks.
                                detalleac.Text = reader.GetString(2).Replace("\\n", Environment.NewLine);

                            }
                            // GetDateTime throws on a NULL creation date; the outer catch then
                            // shows that error as an alert.
                            fcreacion.Text = reader.GetDateTime(3).ToString("dd-MM-yyyy HH:mm");
                            // A never-modified record may hold a NULL fechamodificacion, shown empty.
                            fmodificacione.Text = reader.IsDBNull(4) ? "" : reader.GetDateTime(4).ToString("dd-MM-yyyy HH:mm");
                            // The evidence count only runs after a row has been found and shown.
                            contarfotosevidencia_bd();
                            return;
                        }
                        // Reached only when the reader returns no rows.
                        MostrarMensajeTemporal("No Existe ID");

                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        private void contarfotosevidencia_bd()
        {
            try
            {

                using (var conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();

                    // Adds one for each non-NULL archivo column of the matching row. For example,
                    // archivo1 and archivo4 set gives 2. When no row matches, SUM yields NULL.
                    using (var comand = new MySqlCommand("SELECT " +
                            "SUM(CASE WHEN archivo1 IS NOT NULL THEN 1 ELSE 0 END) + " +
                            "SUM(CASE WHEN archivo2 IS NOT NULL THEN 1 ELSE 0 END) + " +
                            "SUM(CASE WHEN archivo3 IS NOT NULL THEN 1 ELSE 0 END) + " +
                            "SUM(CASE WHEN archivo4 IS NOT NULL THEN 1 ELSE 0 END) + " +
                            "SUM(CASE WHEN archivo5 IS NOT NULL THEN 1 ELSE 0 END) " +
                            "FROM apuntesclientes WHERE id=@id", conexion))
                    {
                        comand.Parameters.AddWithValue("@id", Funciones.idac);

                        try
                        {

                            // A NULL sum cannot be converted and lands in the inner catch as a
                            // toast; connection failures reach the outer catch as an alert.
                            Convert.ToInt32(comand.ExecuteScalar());

                        }
                        catch (Exception ex)
                        {

                            MostrarMensajeTemporal(ex.Message.ToString());
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }       
        private async void regresa(object sender, EventArgs e)
        {
            // Leaves the page without calling guardar, so text typed during an unfinished edit
            // session is not saved.
            await Navigation.PopAsync();
        }
        #endregion

        #region PROPIEDAD PAGINA
        private async void MostrarMensaje(string mensaje)
        {
            // Declared async void, so callers continue without waiting for the alert to be closed.
            await DisplayAlert("ApuntesClientes", mensaje, "Cerrar");
        }
        private void MostrarMensajeTemporal(string mensaje)
        {
            // Uses the Android application context, which ties this page to the Android platform.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }

        #endregion
    }
}
