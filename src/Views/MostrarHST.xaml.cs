/*
 * Shows one service sheet, the `trabajos` row whose id is in `Funciones.idhoja`, and lets the user
 * edit its internal observations, open its evidence photos or send a summary over WhatsApp. The
 * constructor runs `cargarinfo`, which fills every label and then calls `contarfotosevidencia_bd`
 * to put the photo count in `numeroevidencia`. The handlers later read those labels: `id.Text`
 * keys the observations update, and `numeroevidencia.Text` decides whether the evidence page
 * opens. The `query` field is shared but rewritten before each use. Errors show either as an alert
 * or as an Android toast.
 */
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using MySqlConnector;
using Xamarin.Forms.OpenWhatsApp;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MostrarHST : ContentPage
    {
        /// <summary>
        /// Holds the SQL of the latest command; every method assigns it before running, so no value
        /// carries over between calls.
        /// </summary>
        string query = "";

        public MostrarHST()
        {
            InitializeComponent();
            // Loading runs synchronously in the constructor, so `id` and the other labels are
            // filled before any button handler can read them.
            cargarinfo();
        }

        /// <summary>
        /// Reads the current internal observations, offers them in a prompt, and writes back only a
        /// non-empty answer, then copies it into `obs2`.
        /// </summary>
        private async void btobservaciones2(object sender, EventArgs e)
        {
            try
            {
                string observaciones2 = "";

                using (MySqlConnection conexion1 = new MySqlConnection(Funciones.connectionString))
                {
                    conexion1.Open();

                    query = "Select observaciones2 from trabajos where id=@id";
                    MySqlCommand consulta = new MySqlCommand(query, conexion1);
                    // Keyed on the displayed `id` label set by `cargarinfo`, not on
                    // `Funciones.idhoja`.
                    consulta.Parameters.AddWithValue("@id", id.Text);
                    using (MySqlDataReader reader1 = consulta.ExecuteReader())
                    {
                        while (reader1.Read())
                        {
                            // Only the last row read is kept.
                            observaciones2 = reader1.GetString(0);
                        }
                    }
                }

                // The placeholder text is cleared so the prompt opens empty instead of showing it.
                if (observaciones2 == "SIN OBSERVACIONES INTERNAS")
                {
                    observaciones2 = "";
                }

                string result = await DisplayPromptAsync("Ingrese Observaciones Internas", "", "Aceptar", "Cancelar", initialValue: observaciones2);

                // Cancel returns null and an empty entry returns "", so both leave the database
                // and the label unchanged.
                if (!string.IsNullOrEmpty(result))
                {
                    // A new connection is opened here because the first one was disposed before
                    // the prompt, so no connection is held while the user types.
                    using (MySqlConnection conexion2 = new MySqlConnection(Funciones.connectionString))
                    {
                        conexion2.Open();
                        query = "UPDATE trabajos set observaciones2=@observaciones2 where id=@id";
                        MySqlCommand cmd = new MySqlCommand(query, conexion2);
                        cmd.Parameters.AddWithValue("@observaciones2", result);
                        cmd.Parameters.AddWithValue("@id", id.Text);
                        cmd.ExecuteNonQuery();
                        obs2.Text = result;
                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message);
            }
        }


        /// <summary>
        /// Only the exact text "0" blocks navigation; any other content of `numeroevidencia` opens
        /// the evidence page.
        /// </summary>
        void verevidencia(object sender, EventArgs e)
        {


            if (numeroevidencia.Text == "0")
            {
                return;
            }
            else
            {
                // Clears the shared `rutaevidencia` before the evidence page is created.
                Funciones.rutaevidencia = "";
                Navigation.PushAsync(new MostrarEvidencia());
            }

        }


        /// <summary>
        /// Prompts for a phone number, builds a summary from the labels as displayed and opens a
        /// WhatsApp chat with it.
        /// </summary>
        private async void whatss(object sender, EventArgs e)
        {
            try
            {
                string telefono = await DisplayPromptAsync("Número de teléfono", "Ingrese el número de teléfono:", "OK", "Cancel", keyboard: Keyboard.Telephone, initialValue: "");

                // A null result means the prompt was cancelled.
                if (telefono == null)
                {

                    return;
                }

                string contacto = "Hoja Servicio Técnico: " + id.Text;


                // The contact text is escaped here, and the whole link is escaped again with the
                // message on the chat open call.
                string urlWhatsapp = "https://wa.me/593900000000?text=" + Uri.EscapeDataString(contacto);

                // Any input that is not exactly ten characters returns silently, with no message
                // to the user.
                if (telefono.Length != 10)
                {
                    return;
                }

                if (string.IsNullOrEmpty(telefono.ToString()))
                {
                    return;
                }

                // Drops the first character and prefixes "593", so "0123456789" becomes
                // "593123456789".
                string numeroTelefono = "593" + telefono.Substring(1);

                // The date appears in the `dd-MM-yyyy HH:mm` form that `cargarinfo` gave
                // `lbfecha`.
                string mensaje = "Hoja Servicio Técnico\n\n" +
                "*ID: " + id.Text + "\n" +
                "*Fecha: " + lbfecha.Text + "\n" +
                "*Nombre: " + nombre.Text + "\n" +
                "*Ubicación: " + ubica.Text + "\n" +
                "*Descripción: " + descripcion.Text + "\n" +
                "*Materiales: " + mate.Text + "\n" +
                "*Observaciones: " + obs.Text +
                "\n\n**Contacto:\n" + urlWhatsapp;
                Chat.Open(numeroTelefono, Uri.EscapeDataString(mensaje));

            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message);
            }

        }


        /// <summary>
        /// Runs two queries on separate connections: the company display name from the `faempresa`
        /// row with id '1', then the sheet for `Funciones.idhoja`, joined with `personal` on
        /// `ci=nomcedula`. A sheet whose `ci` matches no staff record therefore returns no row.
        /// </summary>
        public void cargarinfo()
        {
            try
            {
                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();

                    query = "select empresnombrevirtual from faempresa where id='1'";
                    using (MySqlDataReader reader = new MySqlCommand(query, conexion).ExecuteReader())
                    {
                        // If several rows come back the last one wins; with none, `lbempresa`
                        // keeps its current text.
                        while (reader.Read())
                        {
                            lbempresa.Text = reader.GetString(0);
                        }
                    }
                }




                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    query = "select id,nombre,fecha,ubicacion,descripcion,materiales,observaciones,estado,firma,horae,horas,fotoresponsabilidad,observaciones2,nombrefirma,concat(nomnombre,' ',nomapellido ) from trabajos,personal where ci=nomcedula and id = @id";
                    MySqlCommand consulta = new MySqlCommand(query, conexion);
                    consulta.Parameters.AddWithValue("@id", Funciones.idhoja);
                    
                    using (MySqlDataReader reader = consulta.ExecuteReader())
                    {

                        // Only the first row is used, because the return at the end of the body
                        // leaves the method; the "No Existe ID" toast appears only when no row
                        // matched.
                        while (reader.Read())
                        {
                            // These indexes follow the order of the select list, so changing the
                            // select list means changing them too.
                            id.Text = reader.GetInt32(0).ToString();
                            nombre.Text = reader.GetString(1);
                            lbfecha.Text = reader.GetDateTime(2).ToString("dd-MM-yyyy HH:mm");
                            ubica.Text = reader.GetString(3);
                            descripcion.Text = reader.GetString(4);
                            mate.Text = reader.GetString(5);
                            obs.Text = reader.GetString(6);
                            obs2.Text = reader.GetString(12);

                            TextInfo myTI = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
                            lbfirma.Text = myTI.ToTitleCase(reader.GetString(13));

                            // The name is lower-cased first because `ToTitleCase` leaves words
                            // that are entirely upper-case as they are; the signer name on the
                            // line above skips this step, so an upper-case signer name stays
                            // upper-case.
                            lbresponsable.Text = myTI.ToTitleCase(reader.GetString(14).ToLower());


                            // A true `estado` shows "Realizado" in blue, and false shows
                            // "Pendiente" in red.
                            if (reader.GetBoolean(7))
                            {
                                estado.Text = "Realizado";
                                estado.TextColor = Color.DodgerBlue;
                            }
                            else
                            {
                                estado.Text = "Pendiente";
                                estado.TextColor = Color.Red;
                            }

                            //imagenfirma
                            signatureimage.IsVisible = false;
                            // The signature is stored as base64 text and a null leaves it hidden.
                            // Invalid base64 throws into the outer catch, which shows an alert and
                            // skips the rest of the row.
                            if (!reader.IsDBNull(8))
                            {
                                string base64 = reader.GetString(8);
                                byte[] firmaBytes = System.Convert.FromBase64String(base64);
                                signatureimage.Source = ImageSource.FromStream(() => new MemoryStream(firmaBytes));
                                signatureimage.IsVisible = true;
                            }

                            // The `hh` format shows only the hours part, so a value of one day, 2
                            // hours and 30 minutes displays as 02:30.
                            var time = reader.GetTimeSpan(9);
                            //Formatear el valor TimeSpan en el formato hh:mm
                            var formattedTime = time.ToString(@"hh\:mm");
                            horaEntradaPicker.Text = formattedTime;


                            //Obtener el valor de la celda "horas" y convertirlo a TimeSpan
                            var time2 = reader.GetTimeSpan(10);

                            //Formatear el valor TimeSpan en el formato hh:mm
                            var formattedTime2 = time2.ToString(@"hh\:mm");
                            horaSalidaPicker.Text = formattedTime2;



                            //imagen
                            foto.IsVisible = false;
                            // This inner try means a bad photo only raises a toast, and loading
                            // continues with the evidence count.
                            try
                            {
                                if (!reader.IsDBNull(11))
                                {


                                    // The photo is stored as raw bytes, unlike the base64
                                    // signature.
                                    byte[] imageBytes = (byte[])reader.GetValue(11);

                                    foto.Source = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                                    foto.IsVisible = true;

                                }
                            }
                            catch (Exception exception)
                            {
                                MostrarMensajeTemporal(exception.Message.ToString());
                            }

                            // Opens a further connection while this reader is still open, and
                            // counts photos by `Funciones.idhoja`.
                            contarfotosevidencia_bd();
                            return;
                        }

                        MostrarMensajeTemporal("No Existe ID");
                    }
                }

            }
            catch (Exception exx)
            {
                MostrarMensaje(exx.Message.ToString());
                return;
            }

        }

        /// <summary>
        /// Adds up how many of `foto1` to `foto5` are not null for the sheet, giving 0 to 5 for a
        /// single row; for example, with only `foto1` and `foto3` set the count is 2.
        /// </summary>
        private void contarfotosevidencia_bd()
        {

            using (MySqlConnection conexion_abierta = new MySqlConnection(Funciones.connectionString))
            {
                conexion_abierta.Open();

                using (MySqlCommand cmd1 = new MySqlCommand("SELECT SUM(CASE WHEN foto1 IS NOT NULL THEN 1 ELSE 0 END) + SUM(CASE WHEN foto2 IS NOT NULL THEN 1 ELSE 0 END) + SUM(CASE WHEN foto3 IS NOT NULL THEN 1 ELSE 0 END) + SUM(CASE WHEN foto4 IS NOT NULL THEN 1 ELSE 0 END) + SUM(CASE WHEN foto5 IS NOT NULL THEN 1 ELSE 0 END) FROM trabajos WHERE id=@id", conexion_abierta))
                {
                    cmd1.Parameters.AddWithValue("@id", Funciones.idhoja);

                    try
                    {
                        int result = Convert.ToInt32(cmd1.ExecuteScalar());
                        numeroevidencia.Text = result.ToString();
                    }
                    catch (Exception error_nro)
                    {
                        // On failure the label holds the error text instead of a number.
                        numeroevidencia.Text = "Error en la consulta " + error_nro.Message.ToString();
                        return;
                    }

                   
                }
            }
        }

        private async void regresa(object sender, EventArgs e)
        {
            // Pops back to the list page that opened this sheet.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Being async void, it returns before the alert is closed, so the caller carries on at
        /// once.
        /// </summary>
        async void MostrarMensaje(string mensaje)
        {
            await DisplayAlert("HojaServicioTecnico", mensaje, "Cerrar");
        }

        void MostrarMensajeTemporal(string mensaje)
        {

            // Calls the Android toast API directly with a short duration.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();

          
        }
    }

}
