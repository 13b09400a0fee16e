/*
 * Builds a tabbed page with up to five evidence photos, one tab per photo. When
 * Funciones.rutaevidencia is empty, it reads the five photo columns of the trabajos row whose id
 * is Funciones.idhoja from MySQL and shows each non-null blob. Otherwise it lists the .jpg files
 * in that folder and shows the first five, each with a tap prompt that deletes the file and
 * removes its tab. Loading runs once from the constructor, and any exception is shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MySqlConnector;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MostrarEvidencia : TabbedPage
    {
        string query;
        public MostrarEvidencia()
        {
            InitializeComponent();
            // LoadImages adds tabs to Children, so it runs after InitializeComponent has built the
            // XAML page.
            LoadImages();
        }

        private void LoadImages()
        {
            try
            {                
                if (Funciones.rutaevidencia == "")
                {
                    using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                    {
                        conn.Open();

                        query = "SELECT foto1, foto2, foto3, foto4, foto5 FROM trabajos WHERE id = @id";
                        MySqlCommand cmd = new MySqlCommand(query, conn);
                        cmd.Parameters.AddWithValue("@id", Funciones.idhoja);
                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Column index i maps to foto(i+1), and null columns are skipped,
                                // so tab titles keep the column number: if only foto2 and foto4
                                // are set, the tabs are "Foto 2" and "Foto 4".
                                for (int i = 0; i < 5; i++)
                                {
                                    if (!reader.IsDBNull(i))  // Verificar que la imagen no sea DBNull
                                    {
                                        // Each lambda captures the imageBytes of its own
                                        // iteration, so every stream factory returns a fresh
                                        // stream over its own photo.
                                        byte[] imageBytes = (byte[])reader.GetValue(i);
                                        var image = new Image
                                        {
                                            Source = ImageSource.FromStream(() => new MemoryStream(imageBytes)),
                                            Aspect = Aspect.AspectFit,
                                            Margin = new Thickness(10)
                                        };

                                        var imagePage = new ContentPage { Title = "Foto " + (i + 1), Content = image };
                                        Children.Add(imagePage);
                                    }
                                }
                                // Only the first matching row is used.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    string[] imagePaths = Directory.GetFiles(Funciones.rutaevidencia, "*.jpg");
                    // i and j advance together, and j caps the tabs at five: seven .jpg files give
                    // tabs Foto 1 to Foto 5.
                    for (int i = 0, j=0; i < imagePaths.Length && j < 5; i++, j++)
                    {
                        string imagePath = imagePaths[i];
                        var image = new Image
                        {
                            Source = ImageSource.FromFile(imagePath),
                            Aspect = Aspect.AspectFit,
                            Margin = new Thickness(10)
                        };
                        var imagePage = new ContentPage { Title = "Foto " + (j + 1), Content = image };
                        var tapGesture = new TapGestureRecognizer();
                        // imagePath and imagePage are locals of each iteration, so each tap
                        // handler deletes its own file and removes its own tab.
                        tapGesture.Command = new Command(async () =>
                        {
                            bool answer = await DisplayAlert("Eliminar Foto", "¿Deseas eliminar esta foto?", "Sí", "No");
                            if (answer)
                            {
                                File.Delete(imagePath);
                                Children.Remove(imagePage);
                            }
                        });
                        image.GestureRecognizers.Add(tapGesture);

                        Children.Add(imagePage);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error from the connection, the query or the directory listing stops loading,
                // and any tabs already added stay.
                MostrarMensaje(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Being async void lets the catch block show the alert without awaiting it.
        /// </summary>
        private async void MostrarMensaje(string mensaje)
        {
            await DisplayAlert("HojaServicioTecnico", mensaje, "Cerrar");
        }
    }
}
