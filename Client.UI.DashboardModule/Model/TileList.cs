/*
 * Holds the dashboard's tiles in an ObservableCollection, which notifies on add and remove, while
 * replacing the whole collection through the setter raises PropertyChanged for ValueItemTiles.
 */
using System.ComponentModel;
using Client.UI.DashboardModule.Controls;
using System.Collections.ObjectModel;

namespace Client.UI.DashboardModule.Model
{
    public class TileList
    {
      #region IViewModel
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
      #endregion

      #region ValueItemTiles Property
        /// <summary>
        /// The collection starts empty, so callers can add tiles without creating one first.
        /// </summary>
        private ObservableCollection<ValueItemTile> _valueItemTiles = new ObservableCollection<ValueItemTile>();
        public ObservableCollection<ValueItemTile> ValueItemTiles
        {
            get { return _valueItemTiles; }
            
            set
            {
                _valueItemTiles = value;
                OnPropertyChanged("ValueItemTiles");
            }
        }
      #endregion
    }
}
