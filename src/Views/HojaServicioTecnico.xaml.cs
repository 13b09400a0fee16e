/*
 * Drives a service-sheet entry page. It predicts the next row id of the trabajos table, collects
 * client, location, description, materials (typed or scanned) and observations, and gathers
 * evidence photos in a per-sheet folder named E plus that id. It then saves the sheet to MySQL in
 * one of two ways: btguardar inserts the row with a drawn signature encoded as base64, and
 * btselfie inserts it through guardarsinfirmanifoto and then attaches a front-camera photo. Both
 * paths call Validaciones first, which sets the shared estado flag. After the insert, tomarid
 * swaps in the real id, so the later UPDATEs, including guardarevidencia's upload of up to five
 * folder photos, target the saved row. A successful save locks the form and enables the WhatsApp
 * share of the sheet's fields.
 */
using MySqlConnector;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SignaturePad.Forms;
using System;
using System.Data;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using Xamarin.Forms.OpenWhatsApp;
using System.Globalization;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HojaServicioTecnico : ContentPage
    {
        /// <summary>
        /// Holds the outcome of the last Validaciones call, which btselfie, btguardar and
        /// guardarsinfirmanifoto read. guardarsinfirmanifoto also sets it false when its insert
        /// throws, and that is how btselfie learns the row was not written.
        /// </summary>
        bool estado;
        /// <summary>
        /// SQL text shared by several methods, each of which assigns it just before building its
        /// command, so it carries nothing between calls. guardarevidencia declares its own local of
        /// the same name.
        /// </summary>
        string query;
        /// <summary>
        /// Responsible person's name from the signature or selfie prompt. btguardar stores it as
        /// nombrefirma, using an empty string when it is null.
        /// </summary>
        private string nombreresponsabilidad = "";
        public HojaServicioTecnico()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it fills the named controls, and it must set
            // id before any evidence folder path is built from id.Text.
            inicio();
        }
        /// <summary>
        /// Each successful scan appends one line to mate. An empty field takes the text as it is;
        /// otherwise a newline goes first, so scanning A1 and then B2 leaves A1 and B2 on separate
        /// lines.
        /// </summary>
        private async void OnMaterialesClicked(object sender, EventArgs e)
        {
            try
            {
                // Inicializar el escáner de código de barras
                var scanner = new MobileBarcodeScanner();
                // Personalizar el mensaje del escáner (opcional)
                scanner.TopText = "Lectura Codigo Barra/QR";
                scanner.BottomText = "Agregar Serial";

                // Escanear código de barras
                var result = await scanner.Scan();

                if (result != null)
                {
                    // Mostrar el resultado en el Entry
                    if (string.IsNullOrEmpty(mate.Text))
                    {
                        mate.Text = mate.Text + result.Text;
                    }
                    else
                    {
                        mate.Text = mate.Text + Environment.NewLine + result.Text;
                    }
                }
                else
                {
                    // A null result covers a cancelled scan, so only a short toast is shown rather
                    // than a blocking alert.
                    MostrarMensajeTemporal("Escaneo cancelado o fallido.");
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recounts on every appearance, including a return from the MostrarEvidencia page
            // opened by the badge tap, so the badge matches the folder's current jpg count.
            contarfotosevidencia();
        }
        private async void btevidencia(object sender, EventArgs e)
        {
            // DisplayActionSheet returns the text of the chosen button, so the switch matches
            // these exact strings. Cancelar, or any other result, falls through with nothing done.
            var action = await DisplayActionSheet("Seleccione una opción", "Cancelar", null, "Tomar Foto", "Seleccionar Foto");

            switch (action)
            {
                case "Tomar Foto":
                    // Both helpers are async void, so this handler returns without waiting, and
                    // each helper handles its own exceptions.
                    TomarFoto();
                    break;
                case "Seleccionar Foto":
                    SeleccionarFoto();
                    break;
            }
        }
        private async void SeleccionarFoto()
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Error", "La selección de fotos no está soportada.", "OK");
                    return;
                }
                // PhotoSize.Small makes the plugin scale the picked image down before it hands
                // back the file path.
                var pickOptions = new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Small
                };

                var mediaFile = await CrossMedia.Current.PickPhotoAsync(pickOptions);
                if (mediaFile == null)
                {
                    return; // Usuario canceló
                }
                // Define la carpeta destino
                string customFolder = "storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E" + id.Text;

                // Crear el directorio si no existe
                if (!Directory.Exists(customFolder))
                {
                    Directory.CreateDirectory(customFolder);
                }
                // The new name continues from the current jpg count: with e_1.jpg and e_2.jpg
                // already present, the copy becomes e_3.jpg.
                int photoCount = Directory.GetFiles(customFolder, "*.jpg").Length + 1;
                string destinationPath = "storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E" + id.Text + "/e_" + photoCount.ToString() + ".jpg";
                File.Copy(mediaFile.Path, destinationPath);
                // Clears the temp folder under Pictures once the copy exists, then releases the
                // media file and recounts the badge.
                borrarcarpetatemp();
                mediaFile.Dispose();
                contarfotosevidencia();

            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        private async void TomarFoto()
        {
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Error", "La cámara no está disponible.", "OK");
                    return;
                }

                // The plugin writes the photo into a folder named E plus the current id, which is
                // the folder that contarfotosevidencia counts and guardarevidencia uploads.
                var mediaOptions = new StoreCameraMediaOptions
                {
                    Directory = "E" + id.Text,
                    Name = "e.jpg",
                    PhotoSize = PhotoSize.Small,
                    DefaultCamera = CameraDevice.Rear
                };
                var mediaFile = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
                if (mediaFile == null)
                {
                    return; // Usuario canceló
                }
                // Only the file on disk is needed afterwards, so the handle is released at once
                // and the badge recounted.
                mediaFile.Dispose();
                contarfotosevidencia();
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Sets the badge from the jpg count in the current id's evidence folder, or 0 when the
        /// folder is missing. A count of 0 also deletes the folder, so an empty evidence folder
        /// never lingers.
        /// </summary>
        private void contarfotosevidencia()
        {
            string customFolder = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E" + id.Text;
            if (Directory.Exists(customFolder))
            {
                int photoCount = Directory.GetFiles(customFolder, "*.jpg").Length;
                numeroevidencia.Text = photoCount.ToString();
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
        private void inicio()
        {
            try
            {
                // The sheet date is UTC shifted back five hours, so 15:30 UTC shows as 10:30. The
                // time pickers instead start from the device's local clock.
                var horaEcuador = DateTime.UtcNow.AddHours(-5);
                horaEntradaPicker.Time = DateTime.Now.TimeOfDay;
                horaSalidaPicker.Time = DateTime.Now.TimeOfDay;
                lbfecha.Text = horaEcuador.ToString();
                nombre.Text = "";
                ubica.Text = "";
                descripcion.Text = "";
                obs.Text = "";
                numeroevidencia.Text = "0";

                // The next id is predicted as max(id)+1 and is used as the evidence folder suffix
                // (E + id) until the sheet is saved; the insert then gives the real id, which
                // tomarid puts in its place for the later UPDATEs.
                using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                {
                    conn.Open();
                    // count(id) is read first because max(id) on an empty table yields NULL, which
                    // GetInt32 cannot read. An empty table starts the sheet at id 1.
                    query = "SELECT count(id) from trabajos";
                    using (MySqlDataReader reader1 = new MySqlCommand(query, conn).ExecuteReader())
                    {
                        reader1.Read();
                        if (reader1.GetInt32(0) == 0)
                        {
                            id.Text = "1";
                        }
                        else
                        {
                            // The first reader must be closed before the second command runs,
                            // because a MySqlConnection allows only one open reader at a time.
                            reader1.Close();
                            query = "SELECT max(id) from trabajos";
                            using (MySqlCommand command = new MySqlCommand(query, conn))
                            using (MySqlDataReader reader = command.ExecuteReader())
                            {
                                reader.Read();
                                // With a highest id of 41, the page predicts 42 and uses folder
                                // E42.
                                id.Text = (reader.GetInt32(0) + 1).ToString();
                            }
                        }
                    }
                }
                // Any folder left over for the predicted id is removed so the new sheet starts
                // without evidence. The recount then shows 0.
                borrarcarpetaevidencia();
                contarfotosevidencia();
            }
            catch (Exception ex)
            {
                // If the id cannot be predicted, the form is locked, since every folder path and
                // UPDATE depends on it.
                btnguardar.IsEnabled = false;
                contentGrid.IsEnabled = false;
                MostrarMensaje(ex.Message.ToString());
            }
        }
        private void borrarcarpetaevidencia()
        {
            string customFolder = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E" + id.Text;
            if (Directory.Exists(customFolder))
            {
                // The recursive delete also removes the photos inside; a plain Delete throws on a
                // folder that is not empty.
                Directory.Delete(customFolder, true);
                Console.WriteLine("Carpeta borrada correctamente.");
            }
            else
            {
                Console.WriteLine("La carpeta no existe.");
            }
        }
        private void borrarcarpetatemp()
        {
            string customFolder = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/temp";
            if (Directory.Exists(customFolder))
            {
                Directory.Delete(customFolder, true);
                Console.WriteLine("Carpeta borrada correctamente.");
            }
            else
            {
                Console.WriteLine("La carpeta no existe.");
            }
        }
        private void numeroevidencia_Tapped(object sender, EventArgs e)
        {
            // The path reaches MostrarEvidencia through the shared Funciones.rutaevidencia field
            // rather than a constructor argument. When the folder does not exist, the tap does
            // nothing.
            Funciones.rutaevidencia = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E" + id.Text;
            if (Directory.Exists(Funciones.rutaevidencia))
            {
                Navigation.PushAsync(new MostrarEvidencia());
                return;
            }
        }
        private async void MostrarMensaje(string mensaje)
        {
            // This is async void, so callers carry on while the alert is up. A btguardar save can
            // therefore raise guardarevidencia's alert and its own in the same run.
            await DisplayAlert("HojaServicioTecnico", mensaje, "Cerrar");
        }
        void MostrarMensajeTemporal(string mensaje)
        {
            // Uses the Android Toast API directly, so this page depends on the Android platform
            // classes.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
        private async void btwhatsapp(object sender, EventArgs e)
        {
            // A null result means the prompt was cancelled.
            string phoneNumber = await DisplayPromptAsync("Número de teléfono", "Ingrese el número de teléfono:", "OK", "Cancel", null, -1, Keyboard.Telephone);
            if (phoneNumber == null)
            {
                return;
            }
            // Text for the link that ends the shared message. It is escaped because it becomes a
            // URL query value.
            string message = "Hoja Servicio Técnico: " + id.Text;
            string urlWhatsapp = "https://wa.me/593990000000?text=" + Uri.EscapeDataString(message);
            // Only ten-character entries go on; anything else returns without a message.
            if (phoneNumber.Length != 10)
            {
                return;
            }
            if (string.IsNullOrEmpty(phoneNumber.ToString()))
            {
                return;
            }
            else
            {
                // Drops the first digit and puts the prefix 593 in front, so a ten-digit entry
                // starting with 0 becomes 593 followed by its other nine digits.
                string numeroTelefono = "593" + phoneNumber.Substring(1);

                // Sends the sheet's current field values as plain lines. mate may itself span
                // several lines from scanning.
                string mensaje = "Hoja Servicio Técnico" + "\n\n" +
                    "*ID: " + id.Text + "\n" +
                    "*Fecha: " + lbfecha.Text + "\n" +
                    "*Nombre: " + nombre.Text + "\n" +
                    "*Ubicación: " + ubica.Text + "\n" +
                    "*Descripción: " + descripcion.Text + "\n" +
                    "*Materiales: " + mate.Text + "\n" +
                    "*Observaciones: " + obs.Text + "\n\n" +
                    "**Contacto:" + "\n" +
                    urlWhatsapp;
                Xamarin.Forms.OpenWhatsApp.Chat.Open(numeroTelefono, Uri.EscapeDataString(mensaje));
            }
        }
        /// <summary>
        /// Toggles the signature pad. Hiding it clears only the name label. Showing it first asks
        /// for the responsible person's name and stops if that name is blank or cancelled.
        /// </summary>
        private async void btfirma(object sender, EventArgs e)
        {
            if (firma.IsVisible)
            {
                firma.IsVisible = false;
                lbnombrer.Text = "";
            }
            else
            {
                nombreresponsabilidad = await DisplayPromptAsync("Firma", "Ingrese Nombre Responsabilidad:", "Aceptar", "Cancelar", "Nombre", 50, Keyboard.Default);
                // The non-short-circuit | does no harm here, because comparing a null string with
                // == does not throw.
                if (nombreresponsabilidad == "" | nombreresponsabilidad == null)
                {
                    return;
                }
                else
                {
                    TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;
                    // ToTitleCase capitalises each word, so servicio tecnico becomes Servicio
                    // Tecnico, although words already in all capitals are left as they are.
                    nombreresponsabilidad = textInfo.ToTitleCase(nombreresponsabilidad);
                    lbnombrer.Text = nombreresponsabilidad;
                    firma.IsVisible = true;
                    firma.Focus();
                }
            }
        }
        /// <summary>
        /// Saves the sheet with a front-camera photo instead of a signature. It validates, drops
        /// any drawn signature, asks for the name, takes the photo, inserts the row, then stores
        /// the photo and uploads the evidence.
        /// </summary>
        private async void btselfie(object sender, EventArgs e)
        {
            try
            {
                Validaciones();
                if (estado == false)
                {
                    return;
                }
                firma.IsVisible = false;
                // Clearing the pad keeps a signature drawn earlier from standing beside a selfie
                // save; this path never writes the firma column.
                firma.Clear();
                nombreresponsabilidad = await DisplayPromptAsync("Selfie", "Ingrese Nombre Responsabilidad:", "Aceptar", "Cancelar", "Nombre", 50, Keyboard.Default);
                if (nombreresponsabilidad == "" | nombreresponsabilidad == null)
                {
                    return;
                }
                TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;
                nombreresponsabilidad = textInfo.ToTitleCase(nombreresponsabilidad);
                lbnombrer.Text = nombreresponsabilidad;
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Error", "La cámara no está disponible.", "OK");
                    return;
                }

                // The selfie goes into its own FR folder, so it is neither counted nor uploaded as
                // evidence.
                var mediaOptions = new StoreCameraMediaOptions
                {
                    Directory = "FR" + id.Text,
                    Name = "fr.jpg",
                    PhotoSize = PhotoSize.Small,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                };
                var mediaFile = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
                if (mediaFile == null)
                {
                    return; // Usuario canceló
                }
                string filePath = mediaFile.Path;
                // The row is inserted before the photo UPDATE, because the UPDATE targets the
                // saved id and affects nothing if that row does not exist yet.
                // guardarsinfirmanifoto validates again; when validation or the insert fails it
                // leaves estado false and nothing more is written.
                guardarsinfirmanifoto();
                if (estado == false)
                {
                    mediaFile.Dispose();
                    return;
                }
                // Leer la imagen como un arreglo de bytes
                byte[] foto = File.ReadAllBytes(filePath);
                // By this point tomarid has already put the saved row's id into id.Text, so the
                // UPDATE hits the new row.
                using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                {
                    conn.Open();
                    query = "UPDATE trabajos set fotoresponsabilidad=@imagen where id=@id";
                    using (MySqlCommand command2 = new MySqlCommand(query, conn))
                    {
                        command2.Parameters.AddWithValue("@imagen", foto);
                        command2.Parameters.AddWithValue("@id", id.Text);
                        command2.ExecuteNonQuery();
                    }
                }
                mediaFile.Dispose();
                // Evidence is uploaded last, against the same saved id.
                guardarevidencia();
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Validates, inserts the sheet without the signature columns, passes the returned id to
        /// tomarid, then locks the form and enables sharing.
        /// </summary>
        private void guardarsinfirmanifoto()
        {
            try
            {
                Validaciones();
                if (estado == false)
                {
                    return;
                }
                var horaEcuador = DateTime.UtcNow.AddHours(-5);
                using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                {
                    conn.Open();
                    // The appended SELECT LAST_INSERT_ID() makes ExecuteScalar return the new
                    // row's id from the same connection.
                    query = "INSERT INTO trabajos(nombre,fecha,ubicacion,descripcion,materiales,observaciones,horae,horas,ci)" +
                        "values(@nombre,@fecha,@ubicacion,@descripcion,@materiales,@observaciones,@horae,@horas,@ci); SELECT LAST_INSERT_ID();";
                    using (MySqlCommand command = new MySqlCommand(query, conn))
                    {
                        // The client name is stored upper-cased; Validaciones has already ruled
                        // out a blank name.
                        command.Parameters.AddWithValue("@nombre", nombre.Text.ToUpper());
                        // Stored to the minute from the shifted clock at save time, so it can
                        // differ from the lbfecha text set when the page opened.
                        command.Parameters.AddWithValue("@fecha", horaEcuador.ToString("yyyy-MM-dd HH:mm"));
                        command.Parameters.AddWithValue("@ubicacion", ubica.Text);
                        command.Parameters.AddWithValue("@descripcion", descripcion.Text);
                        // mate is the only field that Validaciones does not require, so a null
                        // value becomes an empty string.
                        command.Parameters.AddWithValue("@materiales", mate.Text ?? "");
                        command.Parameters.AddWithValue("@observaciones", obs.Text);
                        // The picker values are stored as TimeSpan's default string form.
                        command.Parameters.AddWithValue("@horae", horaEntradaPicker.Time.ToString());
                        command.Parameters.AddWithValue("@horas", horaSalidaPicker.Time.ToString());
                        // ci comes from the shared Funciones state.
                        command.Parameters.AddWithValue("@ci", Funciones.ci);
                        tomarid(command.ExecuteScalar());
                    }
                }
                // Locking the button and form after success keeps a second tap from inserting
                // another row for the same sheet.
                btnguardar.IsEnabled = false;
                contentGrid.IsEnabled = false;
                btnwhatsapp.IsEnabled = true;
                MostrarMensaje("Guardado Exitoso");
            }
            catch (Exception ex)
            {
                // Resetting estado here is what tells btselfie the insert failed, since
                // Validaciones had left it true.
                estado = false;
                MostrarMensaje(ex.Message.ToString());
            }
        }
        void OnImagePanUpdated(object sender, PanUpdatedEventArgs e)
        {
            var frame = (Frame)sender;
            // Handle the pan
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    break;
                case GestureStatus.Running:
                    break;
                case GestureStatus.Completed:
                    break;
            }
        }
        /// <summary>
        /// Asks the same confirmation as the hardware back button before popping the page.
        /// </summary>
        private async void btregresar(object sender, EventArgs e)
        {
            if (await DisplayAlert("Confirmación", "¿Seguro desea regresar?", "Sí", "No"))
            {
                await Navigation.PopAsync();
            }
        }
        private async void btguardar(object sender, EventArgs e)
        {
            try
            {
                Validaciones();
                if (estado == false)
                {
                    return;
                }
                // Get current date and time
                var horaEcuador = DateTime.UtcNow.AddHours(-5);
                // The pad's PNG stream comes back null when nothing was drawn, so this path cannot
                // save a sheet without a signature.
                var strimFirma = await firma.GetImageStreamAsync(SignatureImageFormat.Png);
                if (strimFirma==null)
                {
                    MostrarMensajeTemporal("No hay firma");
                    return;
                }
                byte[] strbufFirma;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    await strimFirma.CopyToAsync(memoryStream);
                    strbufFirma = memoryStream.ToArray();
                }
                // Convertir los bytes a base64
                string base64FirmaImage = Convert.ToBase64String(strbufFirma);
                // The signature PNG goes into firma as base64 text, unlike the selfie and evidence
                // photos, which are stored as raw bytes.
                using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                {
                    conn.Open();
                    query = "INSERT INTO trabajos(nombre,fecha,ubicacion,descripcion,materiales,observaciones,horae,horas,firma,ci,nombrefirma)" +
                        "values(@nombre,@fecha,@ubicacion,@descripcion,@materiales,@observaciones,@horae,@horas,@firma,@ci,@nombrefirma); SELECT LAST_INSERT_ID();";
                    using (MySqlCommand command = new MySqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@nombre", nombre.Text.ToUpper());
                        command.Parameters.AddWithValue("@fecha", horaEcuador.ToString("yyyy-MM-dd HH:mm"));
                        command.Parameters.AddWithValue("@ubicacion", ubica.Text);
                        command.Parameters.AddWithValue("@descripcion", descripcion.Text);
                        command.Parameters.AddWithValue("@materiales", mate.Text ?? "");
                        command.Parameters.AddWithValue("@observaciones", obs.Text);
                        command.Parameters.AddWithValue("@horae", horaEntradaPicker.Time.ToString());
                        command.Parameters.AddWithValue("@horas", horaSalidaPicker.Time.ToString());
                        command.Parameters.AddWithValue("@firma", base64FirmaImage);
                        command.Parameters.AddWithValue("@ci", Funciones.ci);
                        // nombrefirma is empty when the name prompt was never answered.
                        command.Parameters.AddWithValue("@nombrefirma", nombreresponsabilidad ?? "");
                        tomarid(command.ExecuteScalar());
                    }
                }
                // Runs after tomarid, so both the evidence folder and the UPDATE use the saved id.
                guardarevidencia();
                btnguardar.IsEnabled = false;
                contentGrid.IsEnabled = false;
                btnwhatsapp.IsEnabled = true;
                MostrarMensaje("Guardado Exitoso");
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Uploads the evidence folder's jpg files into the five photo columns of the current id's
        /// row. It returns quietly when the folder is missing and reports errors through an alert.
        /// </summary>
        private void guardarevidencia()
        {
            try
            {
                string customFolder = "/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E" + id.Text;
                if (!Directory.Exists(customFolder))
                {
                    return; // No hay carpeta, no hay fotos
                }
                // Obtener fotos
                var fotos = Directory.GetFiles(customFolder, "*.jpg");
                // Limitar a 5 fotos, si hay más, ignorar el resto
                if (fotos.Length > 5)
                {
                    // Only five columns exist, so extra files are dropped: with seven files, the
                    // first five in GetFiles order are kept.
                    Array.Resize(ref fotos, 5); // Restringir a 5 fotos
                }
                // Configurar la conexión a la base de datos
                using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                {
                    conn.Open();

                    // Preparar la consulta SQL
                    var query = @"UPDATE trabajos 
                          SET foto1 = @foto1, foto2 = @foto2, foto3 = @foto3, foto4 = @foto4, foto5 = @foto5 
                          WHERE id = @id";

                    MySqlCommand command = new MySqlCommand(query, conn);

                    // Asignar ID del trabajo
                    command.Parameters.AddWithValue("@id", id.Text);

                    // Leer las fotos y añadirlas a los parámetros (si están disponibles)
                    for (int i = 0; i < 5; i++)
                    {
                        // All five parameters must be bound for the statement, so the loop always
                        // runs five times; with three photos, slots four and five stay empty.
                        byte[] fotoBytes = null;
                        if (i < fotos.Length)
                        {
                            fotoBytes = System.IO.File.ReadAllBytes(fotos[i]); // Leer la foto
                        }
                        string fotoParam = $"@foto{i + 1}";
                        command.Parameters.AddWithValue(fotoParam, fotoBytes); // Añadir parámetro (NULL si no hay foto)
                    }

                    // Ejecutar la consulta
                    command.ExecuteNonQuery();
                }
                MostrarMensaje("Fotos guardadas exitosamente");
            }
            catch (Exception ex)
            {
                MostrarMensaje(ex.Message);
            }
        }
        /// <summary>
        /// The inserted row's id replaces the predicted one and the evidence folder follows it, so
        /// the photo UPDATEs and the shown id match the saved sheet.
        /// </summary>
        private void tomarid(object idguardado)
        {
            id.Text = Funciones.MoverCarpetaEvidencia("/storage/emulated/0/Android/data/com.companyname.valratra/files/Pictures/E", id.Text, idguardado);
        }
        #region Validaciones
        /// <summary>
        /// Checks the four required fields in order and stops at the first blank one with a toast.
        /// It strips apostrophes from each field it passes and from mate, and estado mirrors the
        /// return value.
        /// </summary>
        bool Validaciones()
        {
            // estado starts false, so every early return leaves it false.
            estado = false;
            if (!string.IsNullOrWhiteSpace(mate.Text))
            {
                // mate is cleaned but never required, so a sheet with no materials still passes.
                mate.Text = mate.Text.Replace("'", string.Empty);
            }
            if (string.IsNullOrWhiteSpace(nombre.Text))
            {
                MostrarMensajeTemporal("No Hay Cliente");
                return false;
            }
            nombre.Text = nombre.Text.Replace("'", string.Empty);
            if (string.IsNullOrWhiteSpace(ubica.Text))
            {
                MostrarMensajeTemporal("No Hay Ubicación");
                return false;
            }
            ubica.Text = ubica.Text.Replace("'", string.Empty);
            if (string.IsNullOrWhiteSpace(descripcion.Text))
            {
                MostrarMensajeTemporal("No Hay Descripción");
                return false;
            }
            descripcion.Text = descripcion.Text.Replace("'", string.Empty);
            if (string.IsNullOrWhiteSpace(obs.Text))
            {
                MostrarMensajeTemporal("No Hay Observaciones");
                return false;
            }
            obs.Text = obs.Text.Replace("'", string.Empty);
            // Assigns and returns true in one step, so callers can rely on either the return value
            // or estado.
            return estado = true;
        }
        #endregion
        /// <summary>
        /// Returning true consumes the hardware back press, and the dialog then decides whether the
        /// page is left.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Mostrar el cuadro de confirmación
            ShowConfirmationDialog();
            return true; // Evitar que el botón vuelva atrás
        }
        private async void ShowConfirmationDialog()
        {
            if (await DisplayAlert("Confirmación", "¿Seguro desea regresar?", "Sí", "No"))
            {
                // Going back pops this page, which Seleccionar opened.
                await Navigation.PopAsync();
            }
        }
    }
}
