/*
 * Main menu: each handler pushes a new instance of its module's page onto the navigation stack,
 * and none pops. A module that returns by pushing Seleccionar again, as FacturaVenta and MenuVenta
 * do, therefore stacks another menu on top of the earlier ones. Some handler and page names
 * differ: apuntes opens ListadoaClientes, inventario opens InventarioP, and items opens LoginPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    /// <summary>
    /// The menu that every module returns to.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Seleccionar : ContentPage
    {
        public Seleccionar()
        {
            InitializeComponent();
        }
        private async void hoja(object sender, EventArgs e) => await Navigation.PushAsync(new HojaServicioTecnico());
        private async void listadohst(object sender, EventArgs e) => await Navigation.PushAsync(new ListadoHST());
        private async void cotizacion(object sender, EventArgs e) => await Navigation.PushAsync(new Cotizacion());
        private async void listadocotizacion(object sender, EventArgs e) => await Navigation.PushAsync(new ListadoCotizacion());
        private async void apuntes(object sender, EventArgs e) => await Navigation.PushAsync(new ListadoaClientes());
        private async void factura(object sender, EventArgs e) => await Navigation.PushAsync(new FacturaVenta());
        private async void menuventa(object sender, EventArgs e) => await Navigation.PushAsync(new MenuVenta());
        private async void listadode(object sender, EventArgs e) => await Navigation.PushAsync(new ListadoDE());
        private async void inventario(object sender, EventArgs e) => await Navigation.PushAsync(new InventarioP());
        private async void consolidacion(object sender, EventArgs e) => await Navigation.PushAsync(new Consolidacion());
        private async void items(object sender, EventArgs e) => await Navigation.PushAsync(new LoginPage());
    }
}
