/*
 * Login's only action pushes ItemsPage onto the app's navigation stack; nothing is checked before
 * it does so.
 */
using ValraTra.Views;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    public class LoginViewModel
    {
        public Command LoginCommand { get; } = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new ItemsPage()));
    }
}
