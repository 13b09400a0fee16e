using ValraTra.Services;
using ValraTra.Views;
using Xamarin.Forms;

namespace ValraTra
{
    public class App : Application
    {
        public App()
        {
            DependencyService.Register<MockDataStore>();
            MainPage = new NavigationPage(new Login());
        }
    }
}
