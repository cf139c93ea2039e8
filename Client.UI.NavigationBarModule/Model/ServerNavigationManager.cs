/*
 * Holds the list of server entries that the navigation bar binds to, and raises PropertyChanged
 * when the whole list is replaced. Adding or removing single entries is reported by the
 * ObservableCollection itself, not by this class.
 */
using System.ComponentModel;
using Client.Infrastructure.DataModel;
using Client.UI.NavigationBarModule.Models;
using System.Collections.ObjectModel;

namespace Client.UI.NavigationBarModule.Model
{
    public class ServerNavigationManager : INotifyPropertyChanged
    {
        public ObservableCollection<ServerInstanceData> NavigationBarList
        {
            get { return _NavigationBarList; }
            set { _NavigationBarList = value; OnPropertyChanged("NavigationBarList"); }
        }
        /// <summary>
        /// Starts as an empty collection, so callers can add entries without checking for null.
        /// </summary>
        private ObservableCollection<ServerInstanceData> _NavigationBarList = new ObservableCollection<ServerInstanceData>();

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion
    }
}
