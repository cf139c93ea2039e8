/*
 * Shows one ItemData as a tile whose bindings read from the item, and announces closing through a
 * bubbling routed event. The constructor stores the id and item, makes the item the DataContext,
 * and hooks the item's PropertyChanged and the ItemClose button's Click. SetDynamicContent writes
 * Value and Status into the item, whose setters raise PropertyChanged, and the tile then sets its
 * DataContext to the item again. Clicking ItemClose raises CloseTileEvent with the tile as source,
 * so an ancestor such as DashboardView can read TileId and remove that tile.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace Client.UI.DashboardModule.Controls
{
    /// <summary>
    /// This class defines a view showing ValueItems in a square tile
    /// </summary>
    public partial class ValueItemTile : UserControl
    {
        /// <summary>
        /// A trem that identifies the Tile in the display
        /// </summary>
        public int TileId { get; set; }

        /// <summary>
        /// A term that represent/points to the Item (variable/attribute) in the Data Server
        /// </summary>
        public ItemData Item { get; set; }

        public DelegateCommand<object> CloseTileCommand { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tileId"></param>
        /// <param name="item"></param>
        public ValueItemTile(int tileId, ItemData item)
        {
            // InitializeComponent must run first so that ItemClose exists before its Click is
            // hooked below.
            InitializeComponent();

            this.TileId = tileId;
            this.Item = item;

            this.DataContext = Item;

            // The item must not be null here, since dereferencing it to subscribe would throw a
            // NullReferenceException.
            Item.PropertyChanged += new PropertyChangedEventHandler(BasePropertyChanged);
            ItemClose.Click += new RoutedEventHandler(CloseTile_Click);
            CloseTileCommand = new DelegateCommand<object>(CloseTile);
        }

        /// <summary>
        /// Updates item values.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="status"></param>
        public void SetDynamicContent(string value, string status)
        {
            // Each assignment raises PropertyChanged once, so one call gives two notifications,
            // Value then Status.
            this.Item.Value = value; 
            this.Item.Status = status;
        }

        private void CloseTile(object obj) { }

        /// <summary>
        /// This event fires when the “Close Tile” button is clicked.
        /// </summary>
        public static readonly RoutedEvent CloseTileEvent = EventManager.RegisterRoutedEvent(
            "CloseTileAlt", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueItemTile));

        /// <summary>
        /// This event subscribes to the event.
        /// </summary>
        public event RoutedEventHandler CloseTileAlt
        {
            // The wrapper routes handlers through AddHandler, so listeners attach to the same
            // routed event that CloseTile_Click raises.
            add { AddHandler(CloseTileEvent, value); }
            remove { RemoveHandler(CloseTileEvent, value); }
        }

        ////////////////////////
        // Event Handler
        //////////////////////

        private void OnBasePropertyChanged()
        {
           this.DataContext = this.Item;
        }

        private void BasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {           
            OnBasePropertyChanged();
        }

        private void CloseTile_Click(object sender, RoutedEventArgs e)
        {
            // Passing the tile as source lets a handler cast OriginalSource back to ValueItemTile,
            // and Bubble routing carries the event up through the tile's ancestors.
            this.RaiseEvent(new RoutedEventArgs(ValueItemTile.CloseTileEvent, this));
        }              
    }

    /// <summary>
    /// Only Status and Value raise PropertyChanged, so changing any other property after
    /// construction does not notify bindings.
    /// </summary>
    public class ItemData : INotifyPropertyChanged
    {
        private string _status;
        private string _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Server { get; set; }
        public string Endpoint { get; set; }
        public string Unit { get; set; }
        public string Type { get; set; }

        public string ServerRef { get; set; }

        public string Status
        {
            get { return this._status; }
            set { this._status = value; this.NotifyPropertyChanged("Status"); }
        }
        public string Value
        {
            get { return this._value; }
            set { this._value = value; this.NotifyPropertyChanged("Value"); }
        }        

        /// <summary>
        /// Every string property except ServerRef starts as "NA", because each check sees null on a
        /// fresh object; Status and Value go through their notifying setters, which find no
        /// subscribers yet.
        /// </summary>
        public ItemData()
        {
            if (string.IsNullOrEmpty(ItemId))
            {
                ItemId = "NA";
            }

            if (string.IsNullOrEmpty(Name))
            {
                Name = "NA";
            }

            if (string.IsNullOrEmpty(Description))
            {
                Description = "NA";
            }

            if (string.IsNullOrEmpty(Server))
            {
                Server = "NA";
            }

            if (string.IsNullOrEmpty(Endpoint))
            {
                Endpoint = "NA";
            }

            if (string.IsNullOrEmpty(Status))
            {
                Status = "NA";
            }

            if (string.IsNullOrEmpty(Value))
            {
                Value = "NA";
            }

            if (string.IsNullOrEmpty(Unit))
            {
                Unit = "NA";
            }

            if (string.IsNullOrEmpty(Type))
            {
                Type = "NA";
            }
           
        }

        private void NotifyPropertyChanged(String info)
        {
            // The event is null while no one has subscribed, as during the constructor.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }        
    }
}
