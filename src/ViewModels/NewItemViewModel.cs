/*
 * Collects a new item's text and description. Saving stores the item under a fresh GUID id, then
 * pops back to the page that opened this one.
 */
using System;
using ValraTra.Models;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    public class NewItemViewModel : BaseViewModel
    {
        public string Text { get; set; }
        public string Description { get; set; }
        public Command SaveCommand { get; }

        public NewItemViewModel()
        {
            SaveCommand = new Command(async () =>
            {
                // Text and Description are stored as they stand, so an untouched field is saved as
                // null.
                await DataStore.AddItemAsync(new Item { Id = Guid.NewGuid().ToString(), Text = Text, Description = Description });
                await Application.Current.MainPage.Navigation.PopAsync();
            });
        }
    }
}
