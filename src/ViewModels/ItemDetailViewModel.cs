namespace ValraTra.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public string Text { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Setting the id loads that item's text and description from the store.
        /// </summary>
        public string ItemId
        {
            set
            {
                var item = DataStore.GetItemAsync(value).Result;
                Text = item.Text;
                Description = item.Description;
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
