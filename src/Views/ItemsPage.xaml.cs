/*
 * Builds the item list page and binds it to a new ItemsViewModel, keeping that view model so the
 * page's appearing event can be passed on to it.
 */
using ValraTra.Models;
using ValraTra.ViewModels;
using ValraTra.Views;
using Xamarin.Forms;

namespace ValraTra.Views
{
    public partial class ItemsPage : ContentPage
    {
        ItemsViewModel _viewModel;

        public ItemsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new ItemsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}
