/*
 * Backs the item list. The add command pushes NewItemPage, and tapping an item opens
 * ItemDetailPage for that item's Id. Both navigate through the application's main NavigationPage
 * rather than through the page that binds this view model.
 */
using System.Collections.ObjectModel;
using ValraTra.Models;
using ValraTra.Views;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<Item> Items { get; } = new ObservableCollection<Item>();
        public Command AddItemCommand { get; }
        public Command<Item> ItemTapped { get; }

        public ItemsViewModel()
        {
            AddItemCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new NewItemPage()));
            ItemTapped = new Command<Item>(OnItemSelected);
        }

        /// <summary>
        /// Reloads the store's items each time the page appears.
        /// </summary>
        public async void OnAppearing()
        {
            // Clearing first keeps repeated appearances from adding the same items twice.
            Items.Clear();
            foreach (var item in await DataStore.GetItemsAsync(true))
            {
                Items.Add(item);
            }
        }

        async void OnItemSelected(Item item)
        {
            if (item == null)
                return;
            var pagina = new ItemDetailPage();
            ((ItemDetailViewModel)pagina.BindingContext).ItemId = item.Id;
            await Application.Current.MainPage.Navigation.PushAsync(pagina);
        }
    }
}
