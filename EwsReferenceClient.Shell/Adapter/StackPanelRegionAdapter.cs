/*
 * Lets a Prism region be hosted in a StackPanel: each view added to the region's Views collection
 * is appended, in arrival order, as a child of the panel, and the region created for it treats
 * every view as active.
 */
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;

namespace Client.Shell.Adapter
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class StackPanelRegionAdapter : RegionAdapterBase<StackPanel>
    {
        [ImportingConstructor]
        public StackPanelRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, StackPanel regionTarget)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                // Only Add notifications are acted on, and each new item must be a
                // FrameworkElement or the cast in the loop throws.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (FrameworkElement element in e.NewItems)
                    {
                        regionTarget.Children.Add(element);
                    }
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }
}
