using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValraTra.Models;
using ValraTra.Services;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    /// <summary>
    /// The items screens' common part: the store that App registered, and change notices.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
