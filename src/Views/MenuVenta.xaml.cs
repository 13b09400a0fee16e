/*
 * Table orders reuse the invoice page's line loader. The number typed in mesa is kept in
 * Funciones.numeroMesa, and its medetalle rows are listed with their total. The number and the
 * vieneMenuVenta flag live in static fields, so they survive the trip to Inventario and back,
 * where a new MenuVenta is built. A numeroMesa of 0 means no table has been chosen yet.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    /// <summary>
    /// A table's order: Funciones.numeroMesa and its medetalle lines.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuVenta : ContentPage
    {
        public MenuVenta()
        {
            InitializeComponent();
            // Coming back from Inventario shows the table that was open.
            if (Funciones.numeroMesa != 0)
            {
                mesa.Text = Funciones.numeroMesa.ToString();
                cargardetalle();
            }
        }
        void cargardetalle()
        {
            try
            {
                FacturaVenta.cargardetalle(lineas, total, "SELECT medcodart,meddescripcion,medcantidad,medvalor,medsubtotal FROM medetalle WHERE medid=@id", Funciones.numeroMesa);
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        private void MostrarMensajeTemporal(string mensaje)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
        private void mesa_Completed(object sender, EventArgs e)
        {
            // Text that is not a number sets numeroMesa to 0, and the lines for table 0 are
            // queried anyway.
            int.TryParse(mesa.Text, out Funciones.numeroMesa);
            cargardetalle();
        }
        /// <summary>
        /// While vieneMenuVenta is "SI", a pick in Inventario goes to this table's order.
        /// </summary>
        private async void btinventario(object sender, EventArgs e)
        {
            Funciones.vieneMenuVenta = "SI";
            await Navigation.PushAsync(new Inventario());
        }
        private async void btregresar(object sender, EventArgs e)
        {
            // Clearing the flag stops later Inventario picks from going to this table. numeroMesa
            // is kept, so opening MenuVenta from the menu again shows the last table.
            Funciones.vieneMenuVenta = "NO";
            await Navigation.PushAsync(new Seleccionar());
        }
        protected override bool OnBackButtonPressed()
        {
            btregresar(this, EventArgs.Empty);
            // Returning true stops Forms from popping the page itself; the back button leads to a
            // new menu page instead.
            return true;
        }
    }
}
