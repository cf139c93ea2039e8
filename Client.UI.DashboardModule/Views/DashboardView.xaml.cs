using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Logging;
using Client.Infrastructure.Services;
using Client.UI.DashboardModule.ViewModels;
using Client.UI.DashboardModule.Controls;

namespace Client.UI.DashboardModule.Views
{
    /// <summary>
    /// This class defines the user interface of the DashboardModule. Ann instanc of this class will be glued into the ContentRegion
    /// </summary>
    [Export]
    public partial class DashboardView : UserControl
    {
        /// <summary>
        /// ImportingConstructor
        /// </summary>
        /// <param name="logger"></param>
        [ImportingConstructor]
        public DashboardView(ILoggerFacade logger)
        {
            this.InitializeComponent();
            // Catches CloseTileEvent bubbling up from any tile inside this view, so tiles need no
            // link to the view model.
            this.AddHandler(ValueItemTile.CloseTileEvent, new RoutedEventHandler(OnCloseTile));
           
            logger.Log("DashboardModule - View Initialize", Category.Info, Priority.Medium);
        }


        /// <summary>
        /// MEF sets this once. The getter returns null if the DataContext is anything other than a
        /// DashboardViewModel.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public DashboardViewModel ViewModel
        { get
            {
                return (DataContext as DashboardViewModel);
            }
          set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// CLoseTile is a routed event handler. It relies on a “CloseTile” event defined in the code-behind of ValueItemTile.xaml.cs
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private void OnCloseTile(object source, RoutedEventArgs args)
        {
            // Events from sources other than a ValueItemTile are ignored.
            ValueItemTile tile = args.OriginalSource as ValueItemTile;
            if(tile != null)
            { 
                // Removal goes by TileId alone.
                this.ViewModel.RemoveTile(tile.TileId);
            }
        }
    }
}
