/*
 * Inventory page bound to a new VMInventario. Its back handling and return button push either
 * MenuVenta or FacturaVenta, depending on the shared Funciones.vieneMenuVenta flag. The search
 * button has two modes, tracked only by its current icon. In one mode it prompts for a name or
 * code and rebinds to VMBusquedaInventario. In the other it restores a fresh VMInventario.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValraTra.ViewModels;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inventario : ContentPage
    {
        
        public Inventario()
        {
            InitializeComponent();
            this.BindingContext = new VMInventario();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the default pop never runs.
        /// Navigation is started by the helper without being awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            HandleBackButtonAsync();
            return true;
        }

        /// <summary>
        /// Declared async void, so exceptions raised here do not reach OnBackButtonPressed.
        /// </summary>
        private async void HandleBackButtonAsync()
        {
            if (Funciones.vieneMenuVenta == "SI")
                await Application.Current.MainPage.Navigation.PushAsync(new MenuVenta());
            else
            {
                // The flag is set before FacturaVenta is constructed, so that page can see where
                // it came from.
                Funciones.vieneCliInv = "SI";
                await Application.Current.MainPage.Navigation.PushAsync(new FacturaVenta());
            }
        }

        private async void btregresar(object sender, EventArgs e)
        {
            if (Funciones.vieneMenuVenta == "SI")
                await Application.Current.MainPage.Navigation.PushAsync(new MenuVenta());
            else
            {
                Funciones.vieneCliInv = "SI";
                await Application.Current.MainPage.Navigation.PushAsync(new FacturaVenta());
            }
        }

        private async void btbuscar(object sender, EventArgs e)
        {
            try
            {
                // The mode is read back from the icon's ToString text. If that text does not match
                // exactly, every press takes the search branch.
                if (btnbuscar.ImageSource.ToString() == "Uri: https://assets.example/icons/refrescar.png")
                {
                    this.BindingContext = new VMInventario();
                    UriImageSource source = new UriImageSource
                    {
                        Uri = new Uri("https://assets.example/icons/buscar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1),
                    };
                    btnbuscar.ImageSource = source;
                }
                else
                {
                    // The entry is stored in the shared field before VMBusquedaInventario is
                    // created.
                    Funciones.nombrecodbuscar = await DisplayPromptAsync("Ingrese Nombre/Codigo a Buscar", "", "Aceptar", "Cancelar");
                    // A cancelled or empty entry leaves the list and icon unchanged.
                    if (string.IsNullOrEmpty(Funciones.nombrecodbuscar))
                        return;
                    
                    BindingContext = new VMBusquedaInventario();
                    UriImageSource source = new UriImageSource
                    {
                        Uri = new Uri("https://assets.example/icons/refrescar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1000),
                    };
                    btnbuscar.ImageSource = source;

                }
            }
            catch (Exception ex)
            {
                // Errors from the prompt, model construction or Uri creation surface only as a
                // toast.
                MostrarMensajeTemporal(ex.Message.ToString());

            }
        }

        private void MostrarMensajeTemporal(string mensaje)
        {
            // Uses Android APIs directly, so this page works only on Android.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
    }
}
