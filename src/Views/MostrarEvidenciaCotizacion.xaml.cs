/*
 * Builds a tabbed page with one tab per evidence photo of a quotation, and loads the photos once
 * from the constructor. If Funciones.rutaevidencia is empty, the photos come from up to six
 * nullable blob columns of the cotizacion row whose id is Funciones.idcotizacion. Otherwise they
 * come from up to six .jpg files in that directory, and tapping one of those photos offers to
 * delete it. Any exception raised while loading is shown in an alert instead of propagating.
 */
using MySqlConnector;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MostrarEvidenciaCotizacion : TabbedPage
    {
        /// <summary>
        /// Holds the SQL text; only LoadImages assigns and uses it.
        /// </summary>
        string query;

        public MostrarEvidenciaCotizacion()
        {
            InitializeComponent();
            // Photo tabs are appended after InitializeComponent, so they follow any children
            // declared in XAML.
            LoadImages();
        }



        private void LoadImages()
        {
            try
            {
                if (Funciones.rutaevidencia == "")
                {
                    using (var connection = new MySqlConnection(Funciones.connectionString))
                    {
                        connection.Open();
                        // Column order matters, because loop index i maps to foto1 through foto6.
                        query = "SELECT foto1, foto2, foto3, foto4, foto5,foto6 FROM cotizacion WHERE id = @id";
                        using (MySqlCommand command = new MySqlCommand(query, connection))
                        {
                            command.Parameters.AddWithValue("@id", Funciones.idcotizacion);
                            using (MySqlDataReader reader = command.ExecuteReader())
                            {
                                // If no row matches, no tabs are added; every matching row adds
                                // its own tabs.
                                while (reader.Read())
                                {
                                    for (int i = 0; i < 6; i++)
                                    {
                                        // Null columns are skipped but titles keep the column
                                        // index, so if only foto2 and foto5 have data, the tabs
                                        // read "Foto 2" and "Foto 5".
                                        if (!reader.IsDBNull(i))
                                        {
                                            byte[] imageBytes = (byte[])reader.GetValue(i);
                                            // The stream factory opens a fresh MemoryStream over
                                            // the same bytes each time it is invoked, so the image
                                            // can be decoded again.
                                            Image image = new Image
                                            {
                                                Source = ImageSource.FromStream(() => new MemoryStream(imageBytes)),
                                                Aspect = Aspect.AspectFit,
                                                Margin = new Thickness(10)
                                            };

                                            var imagePage = new ContentPage
                                            {
                                                Title = $"Foto {i + 1}",
                                                Content = image
                                            };
                                            this.Children.Add(imagePage);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // GetFiles does not guarantee an order, so that order decides which six files
                    // are shown and how they are numbered.
                    string[] imagePaths = Directory.GetFiles(Funciones.rutaevidencia, "*.jpg");
                    int maxImages = 6;
                    // Both counters advance together, so nine files yield tabs Foto 1 through Foto
                    // 6.
                    for (int i = 0, imageCount = 0; i < imagePaths.Length && imageCount < maxImages; i++, imageCount++)
                    {
                        string imagePath = imagePaths[i];
                        Image image = new Image
                        {
                            Source = ImageSource.FromFile(imagePath),
                            Aspect = Aspect.AspectFit,
                            Margin = new Thickness(10)
                        };
                        var imagePage = new ContentPage
                        {
                            Title = $"Foto {imageCount + 1}",
                            Content = image
                        };
                        // imagePath and imagePage are per-iteration locals, so each handler
                        // deletes only its own file and tab; the remaining tabs keep their titles.
                        image.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () =>
                            {
                                bool answer = await this.DisplayAlert("Eliminar Foto", "¿Deseas eliminar esta foto?", "Sí", "No");
                                if (answer)
                                {
                                    File.Delete(imagePath);
                                    this.Children.Remove(imagePage);
                                }
                            })
                        });
                        this.Children.Add(imagePage);
                    }
                    
                }
                
            }
            catch (Exception e)
            {
                // Tabs added before the failure stay on the page.
                MostrarMensaje(e.Message.ToString());
                return;
            }
        }
        /// <summary>
        /// Called without awaiting, so loading finishes before the alert is dismissed.
        /// </summary>
        private async void MostrarMensaje(string mensaje)
        {
            await DisplayAlert("Solicitud Cotizacion", mensaje, "Cerrar");
        }
    }
}
