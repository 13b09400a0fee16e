/*
 * Picks which issued invoices VMListadoDE lists by writing Funciones' static search fields, then
 * sets a new VMListadoDE as BindingContext. The fields must therefore be written before the view
 * model is built. A date search sets buscardexId to "NO" with the date as yyyy-MM-dd; a number
 * search sets it to "SI" with idabuscar.
 */
using System;
using ValraTra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    /// <summary>
    /// Issued invoices: a day's (today's at first), or one by its number.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListadoDE : ContentPage
    {
        public ListadoDE()
        {
            InitializeComponent();
            Funciones.buscardexId = "NO";
            Funciones.fechabuscar = fecha.Date.ToString("yyyy-MM-dd");
            BindingContext = new VMListadoDE();
        }
        private void fecha_DateSelected(object sender, DateChangedEventArgs e)
        {
            Funciones.buscardexId = "NO";
            Funciones.fechabuscar = e.NewDate.ToString("yyyy-MM-dd");
            BindingContext = new VMListadoDE();
        }
        private async void btbuscar(object sender, EventArgs e)
        {
            string numero = await DisplayPromptAsync("Ingrese Numero a Buscar", "", "Aceptar", "Cancelar", keyboard: Keyboard.Numeric);
            // A cancelled prompt returns null, and non-numeric text fails to parse; both keep the
            // current list. A failed TryParse still writes 0 into Funciones.idabuscar.
            if (!int.TryParse(numero, out Funciones.idabuscar))
            {
                return;
            }
            Funciones.buscardexId = "SI";
            BindingContext = new VMListadoDE();
        }
    }
}
