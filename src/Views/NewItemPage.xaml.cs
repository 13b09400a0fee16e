/*
 * Form page for a new Item whose bindings resolve against a fresh NewItemViewModel; the Item
 * property is not set here.
 */
using ValraTra.Models;
using ValraTra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    public partial class NewItemPage : ContentPage
    {
        public Item Item { get; set; }

        public NewItemPage()
        {
            InitializeComponent();
            BindingContext = new NewItemViewModel();
        }
    }
}
