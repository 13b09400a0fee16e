/*
 * Binds this page's XAML to a new LoginViewModel as soon as the page is constructed.
 */
using ValraTra.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		public LoginPage ()
		{
			InitializeComponent ();

            BindingContext = new LoginViewModel();

        }
    }
}
