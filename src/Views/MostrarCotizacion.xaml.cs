/*
 * Shows one quotation from the cotizacion table, selected by Funciones.idcotizacion, and lets the
 * user save changes to its detail text, forward it over WhatsApp to the company phone read from
 * faempresa, and open its photo evidence page. The constructor calls cargarinfo, which fills the
 * labels and then counts the non-NULL photo columns into numeroevidencia. verevidencia reads that
 * label to decide whether to navigate. Each database action opens its own connection from
 * Funciones.connectionString.
 */
using System;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MySqlConnector;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms.OpenWhatsApp;


namespace ValraTra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MostrarCotizacion : ContentPage
	{
        #region PARAMETROS
        string query;
        /// <summary>
        /// Set by btwhatsapp from the company row just before Chat.Open uses it.
        /// </summary>
        string numeroTelefono;
        #endregion
        #region FUNCIONES INICIO
        public MostrarCotizacion()
        {
          InitializeComponent();
          cargarinfo();

        }

        public void cargarinfo()
        {
            try
            {
                using (var conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    // The columns are read by position: estado is index 5 and whatsapp is index 6,
                    // which goes into fono.
                    query = "select id,nombre,fecha,ubicacion,detalle,estado,whatsapp" +
                      " from cotizacion where id = @id";
                    var consulta = new MySqlCommand(query, conexion);
                    consulta.Parameters.AddWithValue("@id", Funciones.idcotizacion);
                    using (var reader = consulta.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            id.Text = reader.GetInt32(0).ToString();
                            nombre.Text = reader.GetString(1);
                            lbfecha.Text = reader.GetDateTime(2).ToString("dd-MM-yyyy HH:mm");
                            ubica.Text = reader.GetString(3);
                            detalle.Text = reader.GetString(4);
                            fono.Text = reader.GetString(6);
                            // estado is read as a boolean: true shows "Realizado" in DodgerBlue,
                            // and false shows "Pendiente" in red.
                            if (reader.GetBoolean(5))
                            {
                                estado.Text = "Realizado";
                                estado.TextColor = Xamarin.Forms.Color.DodgerBlue;
                            }
                            else
                            {
                                estado.Text = "Pendiente";
                                estado.TextColor = Xamarin.Forms.Color.Red;
                            }
                            
                                // Runs while this reader is still open but on its own connection.
                                // It has no catch of its own, so its errors surface through the
                                // catch below as an alert.
                                contarfotosevidencia_bd();

                            return;
                        }
                        // Reached only when no row matches Funciones.idcotizacion.
                        MostrarMensajeTemporal("No Existe ID");

                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Saves the edited detail with no confirmation step; a database error is shown in an
        /// alert.
        /// </summary>
        private void bteditar(object sender, EventArgs e)
        {

           
            try
            {
                using (var conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    query = "UPDATE cotizacion SET detalle =@detalle " +
                            " WHERE id = @id";
                      MySqlCommand comand = new MySqlCommand(query, conexion);
                    comand.Parameters.AddWithValue("@detalle", detalle.Text);
                    // The target id comes from the label filled by cargarinfo.
                    comand.Parameters.AddWithValue("@id", id.Text);

                    comand.ExecuteNonQuery();
                    // Shown once ExecuteNonQuery returns, even when no row matched the id.
                    MostrarMensajeTemporal("Guardado OK");

                }
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
            

            
        }
        private void btwhatsapp(object sender, EventArgs e)
        {
            try
            {
                using (var conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    // The company phone always comes from the faempresa row with id '1'.
                    query = "SELECT emprestelefono from faempresa where id='1'";
                    using (var reader = new MySqlCommand(query, conexion).ExecuteReader())
                    {
                        // The result of Read is not checked; with no row GetString throws, and the
                        // catch below shows the error.
                        reader.Read();
                        numeroTelefono = reader.GetString(0);
                    }

                }

                // Built from the on-screen label texts, so detail edits that were never saved are
                // still included in the message.
                string mensaje = "Solicitud de Cotizacion\n"
                               + "\n*Favor Gestionar la Siguiente Cotizacion: "
                               + "\n*ID: " + id.Text
                               + "\n*Fecha: " + lbfecha.Text
                               + "\n*Nombre: " + nombre.Text
                               + "\n*Ubicación: " + ubica.Text
                               + "\n*Detalle: " + detalle.Text
                               + "\n*TelefonoCliente: " + fono.Text
                               + "\n";

                Chat.Open(numeroTelefono, Uri.EscapeDataString(mensaje));
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }

        }
     
        private async void regresa(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        #endregion
        #region FUNCIONES CLASES

        private async void MostrarMensaje(string mensaje)
        {
            await DisplayAlert("Cotizacion", mensaje, "Cerrar");
        }
        private void MostrarMensajeTemporal(string mensaje)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
        private void verevidencia(object sender, EventArgs e)
        {
            // "0" means no photos were found. Any other text, including the not-found message,
            // proceeds to the evidence page.
            if (numeroevidencia.Text == "0")
            {
                return;
            }
            // Cleared before the evidence page is pushed.
            Funciones.rutaevidencia = "";
            Navigation.PushAsync(new MostrarEvidenciaCotizacion());
        }
        
        /// <summary>
        /// Counts the non-NULL foto1 to foto6 columns of the current quotation. For example, foto1
        /// and foto4 set shows "2", and a missing row shows "Registro no encontrado" instead of a
        /// number.
        /// </summary>
        private void contarfotosevidencia_bd()
        {
            using (var conexion = new MySqlConnection(Funciones.connectionString))
            {
                conexion.Open();
                query = "SELECT foto1, foto2, foto3, foto4, foto5, foto6 FROM cotizacion WHERE id =  @id";
                var consulta = new MySqlCommand(query, conexion);
                consulta.Parameters.AddWithValue("@id", Funciones.idcotizacion);

                using (var reader = consulta.ExecuteReader())

                    if (reader.Read())
                {
                    int contador = 0;
                    if (!reader.IsDBNull(0))
                    {
                        contador++;
                    }
                    if (!reader.IsDBNull(1))
                    {
                        contador++;
                    }
                    if (!reader.IsDBNull(2))
                    {
                        contador++;
                    }
                    if (!reader.IsDBNull(3))
                    {
                        contador++;
                    }
                    if (!reader.IsDBNull(4))
                    {
                        contador++;
                    }
                    if (!reader.IsDBNull(5))
                    {
                        contador++;
                    }
                    numeroevidencia.Text = contador.ToString();
                }
                else
                {
                    numeroevidencia.Text = "Registro no encontrado";
                }
            }
        }
        #endregion
    }
}
