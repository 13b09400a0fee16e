/*
 * Binds the page to a VMListadoHST created once in the constructor, and answers the hardware back
 * button by pushing Seleccionar.
 */
using ValraTra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListadoHST : ContentPage
    {
        public ListadoHST()
        {
            InitializeComponent();

            BindingContext = new VMListadoHST();
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PushAsync(new Seleccionar());
            // Returning true cancels the default back navigation.
            return true;
        }
    }
}
