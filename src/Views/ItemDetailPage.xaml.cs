/*
 * Detail page that loads its XAML and binds to a new ItemDetailViewModel.
 */
using ValraTra.ViewModels;
using Xamarin.Forms;

namespace ValraTra.Views
{
    public partial class ItemDetailPage : ContentPage
    {
        public ItemDetailPage()
        {
            InitializeComponent();
            BindingContext = new ItemDetailViewModel();
        }
    }
}
