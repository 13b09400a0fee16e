/*
 * Starts the app by initialising the Community Toolkit, registering one shared MockDataStore as
 * the item store, and opening Login inside a NavigationPage, so that later pages can be pushed
 * onto it.
 */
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
            new Xamarin.CommunityToolkit.Initializer.XCTInitCaller().CallInit();
            DependencyService.RegisterSingleton<IDataStore<Item>>(new MockDataStore());
            MainPage = new NavigationPage(new Login());
        }
    }
}
