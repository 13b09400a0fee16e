using ValraTra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListadoCotizacion : ContentPage
    {
        public ListadoCotizacion()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the 20 newest quotations each time the page shows, so a detail saved meanwhile
        /// is listed.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = new VMListadoCotizacion();
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PushAsync(new Seleccionar());
            // Returning true suppresses the default back action, so the app stays open on
            // Seleccionar.
            return true;
        }
    }
}
