using ValraTra.Models;
using ValraTra.Services;
using ValraTra.Views;
using Xamarin.Forms;

namespace ValraTra
{
    public class App : Application
    {
        public App()
        {
            DependencyService.RegisterSingleton<IDataStore<Item>>(new MockDataStore());
            MainPage = new NavigationPage(new Login());
        }
    }
}
