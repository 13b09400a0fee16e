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
        /// Reads the 20 newest quotations on each return from one, so a saved detail shows.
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
