/*
 * Collects a quotation request (client name, location, detail and a 10-digit WhatsApp number),
 * attaches photos kept in a per-request folder under the app's Pictures directory, and stores it
 * in the MySQL table cotizacion. The folder is named "C" plus id.Text, so id.Text is shared state
 * that every photo method reads to find its folder. inicio predicts the id and clears leftovers,
 * the photo handlers add files, and contarfotosevidencia refreshes the count. Saving validates,
 * inserts the row, adopts the real id, writes up to six photos in a second UPDATE, and then
 * enables the share button.
 */
using MySqlConnector;
using Plugin.Media;
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.OpenWhatsApp;
using System.Data;
using Android.OS;
using Plugin.Media.Abstractions;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cotizacion : ContentPage
    {
        bool estado;
        /// <summary>
        /// query is reused by every database method; numeroTelefono is filled only in btwhatsapp,
        /// just before the chat opens.
        /// </summary>
        string query, numeroTelefono;
        public Cotizacion()
        {
            InitializeComponent();
            inicio();
        }
        /// <summary>
        /// Resets the form and predicts the id of the next request, so photos taken before saving
        /// land in a folder for that id.
        /// </summary>
        void inicio()
        {
            try
            {
                btnguardar.IsEnabled = true;
                DateTime ahoraUtc = DateTime.UtcNow;
                // A fixed offset of five hours behind UTC is applied, not the device time zone;
                // btguardar applies the same offset when saving.
                DateTime ahora = ahoraUtc.AddHours(-5);
                lbfecha.Text = ahora.ToString("");
                nombre.Text = "";
                ubica.Text = "";
                detalle.Text = "";
                whatsapp.Text = "";
                using (MySqlConnection con = new MySqlConnection(Funciones.connectionString))
                {
                    con.Open();
                    // The rows are counted first because max(id) on an empty table gives NULL,
                    // which GetInt32 cannot read. An empty table therefore shows id 1.
                    query = "SELECT count(id) from cotizacion";
                    using (MySqlCommand cmd = new MySqlCommand(query, con))
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        reader.Read();
                        if (reader.GetInt32(0) == 0)
                        {
                            id.Text = "1";
                        }
                        else
                        {
                            // Only one reader may be open on a connection, so this one is closed
                            // before the max(id) command runs on the same connection.
                            reader.Close();
                            query = "SELECT max(id) from cotizacion";
                            using (MySqlCommand cmd1 = new MySqlCommand(query, con))
                            using (MySqlDataReader reader1 = cmd1.ExecuteReader())
                            {
                                reader1.Read();
                                // With ids 1 to 7 in the table, max is 7 and the form shows 8.
                                id.Text = (reader1.GetInt32(0) + 1).ToString();
                            }
                        }
                    }
                }
            // Deletes any folder already under the predicted id, such as photos from a request
            // that was never saved, so the count starts at 0.
            borrarcarpetaevidencia();
            contarfotosevidencia();
            }
            catch (Exception ex)
            {
                // On any failure, such as an unreachable database, the whole form is locked so
                // nothing can be saved with an unknown id.
                btnguardar.IsEnabled = false;
                contentGrid.IsEnabled = false;
                MostrarMensaje(ex.Message.ToString());
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recounts whenever the page reappears, for example after the viewer pushed from
            // numeroevidencia_Tapped closes, so the number matches the folder contents.
            contarfotosevidencia();
        }
        /// <summary>
        /// This is async void, so callers do not wait for the alert to close and their code keeps
        /// running.
        /// </summary>
        private async void MostrarMensaje(string mensaje)
        {
            await DisplayAlert("Cotizacion", mensaje, "Cerrar");
        }
        void MostrarMensajeTemporal(string mensaje)
        {
            // Validation failures use a short Android toast instead of the blocking alert.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }

        private async void btregresar(object sender, EventArgs e)
        {
            var respuesta = await DisplayAlert("Confirmación", "¿Seguro desea regresar?", "Sí", "No");
            if (respuesta == true)
            {
                // Pops this page, which Seleccionar opened.
                await Navigation.PopAsync();
            }
        }

        private async void btevidencia(object sender, EventArgs e)
        {

            string[] photoOptions = new string[] { "Tomar Foto", "Seleccionar Foto" };
            string selection = await DisplayActionSheet("Seleccione una opción", "Cancelar", null, photoOptions);
            // Cancel or dismissing the sheet returns a value that matches no case, so nothing
            // happens.
            switch (selection)
            {
                case "Tomar Foto":
                    // Both photo methods are async void and are not awaited; this handler returns
                    // at once and each method refreshes the count itself.
                    TomarFoto();
                    break;
                case "Seleccionar Foto":
                    SeleccionarFoto();
                    break;
            }
        }
        async void SeleccionarFoto() // Método para seleccionar una foto de la galería y guardarla en el directorio de imágenes
        {
            try
            {
                // Verificar si el plugin está disponible
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Error", "La selección de fotos no está soportada.", "OK");
                    return;
                }

                // Opciones para seleccionar una foto de la galería
                var pickOptions = new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Small
                };

                // Seleccionar una foto de la galería
                var file = await CrossMedia.Current.PickPhotoAsync(pickOptions);
                if (file == null)
                {
                    return;
                }
                string directoryPath = "storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C" + id.Text;
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                // The next file name comes from the current count: with e_1.jpg and e_2.jpg
                // present, the copy becomes e_3.jpg.
                int numeroImagenes = Directory.GetFiles(directoryPath, "*.jpg").Length;
                int siguienteNumeroImagen = numeroImagenes + 1;
                string evide = "storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C" + id.Text + "/e_" + siguienteNumeroImagen + ".jpg";
                File.Copy(file.Path, evide);
                // The temp folder under Pictures is deleted after each gallery copy.
                borrarcarpetatemp();
                // Liberar los recursos del archivo seleccionado
                file.Dispose();
                contarfotosevidencia();
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        private async void TomarFoto() // Método para abrir la cámara y tomar una foto y guardarla en el directorio de imágenes
        {
            try
            {
                // Verificar si el plugin está disponible
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Error", "La cámara no está disponible.", "OK");
                    return;
                }
                // Opciones para abrir la cámara
                var cameraOptions = new StoreCameraMediaOptions
                {
                    Directory = "C" + id.Text,
                    Name = "e.jpg",
                    PhotoSize = PhotoSize.Small,
                    DefaultCamera = CameraDevice.Rear
                };
                MediaFile file = await CrossMedia.Current.TakePhotoAsync(cameraOptions);
                if (file == null)
                {
                    // El usuario ha cerrado la cámara sin tomar la foto
                    return;
                }
                // El usuario ha tomado la foto y se ha guardado en el directorio específico
                // Liberar los recursos del archivo capturado
                file.Dispose();
                contarfotosevidencia();
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Shows how many jpg files the request folder holds. When the count is 0, the folder is
        /// also removed, so numeroevidencia_Tapped finds no folder and does nothing.
        /// </summary>
        void contarfotosevidencia()
        {
            string folderPath = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C" + id.Text;

            // Verificar si la carpeta existe
            if (Directory.Exists(folderPath))
            {
                // Obtener el número de imágenes dentro de la carpeta
                int numberOfImages = Directory.GetFiles(folderPath, "*.jpg").Length;
                numeroevidencia.Text = numberOfImages.ToString();
            }
            else
            {
                numeroevidencia.Text = "0";
            }
            if (numeroevidencia.Text == "0")
            {
                borrarcarpetaevidencia();
            }
        }
        /// <summary>
        /// Recursively deletes the request folder and all its photos; a missing folder only logs a
        /// line.
        /// </summary>
        void borrarcarpetaevidencia()
        {
            string folderPath = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C" + id.Text;
            // Verificar si la carpeta existe
            if (Directory.Exists(folderPath))
            {
                // Borrar la carpeta y su contenido recursivamente
                Directory.Delete(folderPath, true);
                Console.WriteLine("Carpeta borrada correctamente.");
            }
            else
            {
                Console.WriteLine("La carpeta no existe.");
            }
        }
        void borrarcarpetatemp()
        {
            string folderPath = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/temp";
            // Verificar si la carpeta existe
            if (Directory.Exists(folderPath))
            {
                // Borrar la carpeta y su contenido recursivamente
                Directory.Delete(folderPath, true);
                Console.WriteLine("Carpeta borrada correctamente.");
            }
            else
            {
                Console.WriteLine("La carpeta no existe.");
            }
        }
        private void numeroevidencia_Tapped(object sender, EventArgs e)
        {
            // The folder path is stored in Funciones.rutaevidencia before the viewer page is
            // pushed, and the push is not awaited.
            Funciones.rutaevidencia = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C" + id.Text;
            if (Directory.Exists(Funciones.rutaevidencia))
            {
                Navigation.PushAsync(new MostrarEvidenciaCotizacion());
            }
        }

        private void btguardar(object sender, EventArgs e)
        {
            try
            {
                Validaciones();
                // Validaciones clears the flag first and sets it only on success, so a failed check
                // returns here without saving.
                if (estado == false)
                {
                    return;
                }
                DateTime ahoraUtc = DateTime.UtcNow;
                // Same offset as in inicio. The value is stored as "yyyy-MM-dd HH:mm", so 03:30
                // UTC is saved as 22:30 on the previous day.
                DateTime ahora = ahoraUtc.AddHours(-5);
                using (MySqlConnection con = new MySqlConnection(Funciones.connectionString))
                {
                    con.Open();
                    // The INSERT returns no rows, so ExecuteScalar yields the value of the
                    // following SELECT LAST_INSERT_ID(), the id the database actually assigned.
                    query = "INSERT INTO cotizacion(nombre,fecha,ubicacion,detalle,whatsapp,ci)values(@nombre,@fecha,@ubicacion,@detalle,@whatsapp,@ci); SELECT LAST_INSERT_ID();";
                    MySqlCommand cmd = new MySqlCommand(query, con);
                    // Only the name is upper-cased; the other fields are stored as typed, together
                    // with Funciones.ci.
                    cmd.Parameters.AddWithValue("@nombre", nombre.Text.ToUpper());
                    cmd.Parameters.AddWithValue("@fecha", ahora.ToString("yyyy-MM-dd HH:mm"));
                    cmd.Parameters.AddWithValue("@ubicacion", ubica.Text);
                    cmd.Parameters.AddWithValue("@detalle", detalle.Text);
                    cmd.Parameters.AddWithValue("@whatsapp", whatsapp.Text);
                    cmd.Parameters.AddWithValue("@ci", Funciones.ci);
                    tomarid(cmd.ExecuteScalar());
                }
                // Locking the button and the form after the insert keeps a second tap from
                // inserting the same request again.
                btnguardar.IsEnabled = false;
                contentGrid.IsEnabled = false;
                btnwhatsapp.IsEnabled = true;
                MostrarMensaje("Guardado Exitoso");
                // Guardar evidencia
                guardarevidencia();
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// The inserted row's id replaces the predicted one and the photo folder follows it, so
        /// the photo UPDATE and the shown number match the saved request.
        /// </summary>
        void tomarid(object idguardado)
        {
            id.Text = Funciones.MoverCarpetaEvidencia("/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C", id.Text, idguardado);
        }
        /// <summary>
        /// Copies up to six photos from the request folder into the six blob columns of the saved
        /// row.
        /// </summary>
        void guardarevidencia()
        {
            try
            {
                string carpetaEvidencia = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/C" + id.Text;
                if (!Directory.Exists(carpetaEvidencia))
                {
                    return;
                }
                // GetFiles returns files in file-system order, which decides which photo goes into
                // which column.
                string[] imagenes = Directory.GetFiles(carpetaEvidencia, "*.jpg");
                // Si la carpeta contiene más de 6 imágenes, seleccionar solo las primeras 6
                if (imagenes.Length > 6) // Limitar a 6 imágenes como máximo
                {
                    // Array.Resize truncates, so a seventh and any later photos are not stored.
                    Array.Resize(ref imagenes, 6);
                }
                using (MySqlConnection con = new MySqlConnection(Funciones.connectionString))
                {
                    con.Open();
                    MySqlCommand cmd = new MySqlCommand("UPDATE cotizacion SET foto1 = @foto1, foto2 = @foto2, foto3 = @foto3, foto4 = @foto4, foto5 = @foto5, foto6 = @foto6 WHERE id = @id", con);
                    cmd.Parameters.AddWithValue("@id", id.Text);
                    // Each of the six parameters is always added. With three photos, foto1 to
                    // foto3 get the file bytes and foto4 to foto6 get null.
                    for (int i = 0; i < 6; i++)
                    {
                        byte[] imagenBytes = null;
                        if (i < imagenes.Length)
                        {
                            imagenBytes = File.ReadAllBytes(imagenes[i]);
                        }
                        string paramName = $"@foto{i + 1}";
                        cmd.Parameters.AddWithValue(paramName, imagenBytes);
                    }
                    cmd.ExecuteNonQuery();
                }
                MostrarMensaje("Fotos guardadas exitosamente");
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message);
            }
        }

        /// <summary>
        /// Opens a chat with the company number and sends the request fields as formatted text.
        /// </summary>
        private void btwhatsapp(object sender, EventArgs e)
        {
            string mensaje;
            try
            {
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                {
                    connection.Open();
                    // The target number is read from the faempresa row with id 1. If that row is
                    // missing, GetString throws and the error is shown.
                    query = "SELECT emprestelefono from faempresa where id='1'";
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            numeroTelefono = reader.GetString(0);
                        }
                    }
                }
                // Builds the text from the current field values. The date is the lbfecha text set
                // in inicio, not the timestamp that was saved.
                mensaje = "Solicitud de Cotizacion\n\n" +
                          "*Favor Gestionar la Siguiente Cotizacion: \n" +
                          "*ID: " + id.Text + "\n" +
                          "*Fecha: " + lbfecha.Text + "\n" +
                          "*Nombre: " + nombre.Text + "\n" +
                          "*Ubicación: " + ubica.Text + "\n" +
                          "*Detalle: " + detalle.Text + "\n" +
                          "*TelefonoCliente: " + whatsapp.Text + "\n";
                // The message is percent-escaped so that newlines and accented characters survive
                // in the chat link.
                Chat.Open(numeroTelefono, Uri.EscapeDataString(mensaje));
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Checks run in a fixed order, and only the first failure is toasted. For example, the
        /// 9-digit number "300123456" passes the empty check and fails the length check.
        /// </summary>
        bool Validaciones()
        {
            estado = false;
            if (nombre.Text == "")
            {
                MostrarMensajeTemporal("No Hay Cliente");
                return false;
            }
            if (whatsapp.Text == "")
            {
                MostrarMensajeTemporal("No Hay Whatsapp");
                return false;
            }
            if (whatsapp.Text.Length != 10)
            {
                MostrarMensajeTemporal("Whatsapp tiene que ser 10 dígitos");
                return false;
            }
            if (ubica.Text == "")
            {
                MostrarMensajeTemporal("No Hay Ubicación");
                return false;
            }
            if (detalle.Text == "")
            {
                MostrarMensajeTemporal("No Hay Detalle");
                return false;
            }
            // Sets the flag that btguardar checks and returns true; every failed check above
            // leaves it false.
            return estado = true;
        }
        /// <summary>
        /// Removes every non-digit character from the entry, so "300-12a" becomes "30012".
        /// Assigning Text fires this handler again, but the text is then already filtered, so no
        /// further assignment happens.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            if (!string.IsNullOrEmpty(entry.Text))
            {
                var filteredText = new string(entry.Text.Where(char.IsDigit).ToArray());
                if (entry.Text != filteredText)
                {
                    entry.Text = filteredText;
                }
            }
        }
    }
}
