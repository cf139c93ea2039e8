// Stand-in for Prism 4's Microsoft.Practices.Prism.Regions: regions, the region manager and region adapters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    /// <summary>
    /// A plain ObservableCollection, so a cast lets callers change views behind the region's back;
    /// Prism's ViewsCollection is a read-only filtered view.
    /// </summary>
    public class ViewsCollection : ObservableCollection<object>, IViewsCollection
    {
    }

    public interface IRegion
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionManager RegionManager { get; set; }

        IRegionNavigationService NavigationService { get; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }

    public class Region : IRegion
    {
        private readonly ViewsCollection _Views = new ViewsCollection();
        private readonly ViewsCollection _ActiveViews = new ViewsCollection();
        private readonly Dictionary<string, object> _ViewNames = new Dictionary<string, object>();

        public Region()
        {
            NavigationService = new RegionNavigationService(this);
        }

        public string Name { get; set; }

        public IViewsCollection Views
        {
            get { return _Views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return _ActiveViews; }
        }

        public IRegionManager RegionManager { get; set; }

        public IRegionNavigationService NavigationService { get; private set; }

        public IRegionManager Add(object view)
        {
            return Add(view, null);
        }

        public virtual IRegionManager Add(object view, string viewName)
        {
            if (viewName != null)
            {
                if (_ViewNames.ContainsKey(viewName))
                {
                    throw new InvalidOperationException(string.Format("Region {0} already holds a view named {1}", Name, viewName));
                }
                _ViewNames.Add(viewName, view);
            }
            _Views.Add(view);
            return RegionManager;
        }

        /// <summary>
        /// A view not in the region is ignored here; Prism's Remove throws an ArgumentException.
        /// </summary>
        public void Remove(object view)
        {
            Deactivate(view);
            _Views.Remove(view);
            foreach (string name in _ViewNames.Where(entry => entry.Value == view).Select(entry => entry.Key).ToList())
            {
                _ViewNames.Remove(name);
            }
        }

        public virtual void Activate(object view)
        {
            if (!_Views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region", "view");
            }
            if (!_ActiveViews.Contains(view))
            {
                _ActiveViews.Add(view);
            }
        }

        /// <summary>
        /// Also silent for a view outside the region, where Prism throws an ArgumentException.
        /// </summary>
        public virtual void Deactivate(object view)
        {
            _ActiveViews.Remove(view);
        }

        public object GetView(string viewName)
        {
            object view;
            _ViewNames.TryGetValue(viewName, out view);
            return view;
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            NavigationService.RequestNavigate(target, navigationCallback);
        }
    }

    /// <summary>A region with at most one active view (ContentControl).</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (object active in ActiveViews.Where(active => active != view).ToList())
            {
                Deactivate(active);
            }
            base.Activate(view);
        }
    }

    /// <summary>A region whose views are all active (ItemsControl, StackPanel).</summary>
    public class AllActiveRegion : Region
    {
        /// <summary>
        /// Prism's AllActiveRegion also overrides Deactivate to throw; here a view can still be
        /// deactivated.
        /// </summary>
        public override IRegionManager Add(object view, string viewName)
        {
            IRegionManager manager = base.Add(view, viewName);
            Activate(view);
            return manager;
        }
    }

    /// <summary>
    /// Prism's IRegionCollection also has Remove and ContainsRegionWithName; here the indexer's
    /// KeyNotFoundException is the only way to find a missing region.
    /// </summary>
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        void RequestNavigate(string regionName, Uri source);

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
    }

    public class RegionManager : IRegionManager
    {
        /// <summary>Attached property that makes a control a region, through the adapter mapped to its type.</summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        private readonly RegionCollection _Regions;

        public RegionManager()
        {
            _Regions = new RegionCollection(this);
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        /// <summary>
        /// Prism defers region creation through a region behavior and registers the region with the
        /// region manager attached up the visual tree; this stub builds the region at once and adds
        /// it to the service locator's IRegionManager.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject regionTarget, DependencyPropertyChangedEventArgs e)
        {
            IRegionAdapter adapter = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(regionTarget.GetType());
            IRegion region = adapter.Initialize(regionTarget, (string)e.NewValue);
            ServiceLocator.Current.GetInstance<IRegionManager>().Regions.Add(region);
        }

        public IRegionCollection Regions
        {
            get { return _Regions; }
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            _Regions.RegisterView(regionName, viewType);
            return this;
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            RequestNavigate(regionName, source, result => { });
        }

        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback)
        {
            Regions[regionName].RequestNavigate(source, navigationCallback);
        }

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback);
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly RegionManager _Manager;
            private readonly Dictionary<string, IRegion> _Regions = new Dictionary<string, IRegion>();
            private readonly Dictionary<string, List<Type>> _RegisteredViews = new Dictionary<string, List<Type>>();

            public RegionCollection(RegionManager manager)
            {
                _Manager = manager;
            }

            public IRegion this[string regionName]
            {
                get
                {
                    IRegion region;
                    if (!_Regions.TryGetValue(regionName, out region))
                    {
                        throw new KeyNotFoundException(string.Format("The region manager has no region {0}", regionName));
                    }
                    return region;
                }
            }

            public void Add(IRegion region)
            {
                _Regions.Add(region.Name, region);
                region.RegionManager = _Manager;
                List<Type> viewTypes;
                if (_RegisteredViews.TryGetValue(region.Name, out viewTypes))
                {
                    viewTypes.ForEach(viewType => AddRegisteredView(region, viewType));
                }
            }

            public void RegisterView(string regionName, Type viewType)
            {
                if (!_RegisteredViews.ContainsKey(regionName))
                {
                    _RegisteredViews.Add(regionName, new List<Type>());
                }
                _RegisteredViews[regionName].Add(viewType);
                if (_Regions.ContainsKey(regionName))
                {
                    AddRegisteredView(_Regions[regionName], viewType);
                }
            }

            private static void AddRegisteredView(IRegion region, Type viewType)
            {
                region.Add(ServiceLocator.Current.GetInstance(viewType, null));
            }

            public IEnumerator<IRegion> GetEnumerator()
            {
                return _Regions.Values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }

    public interface IRegionBehaviorFactory
    {
    }

    /// <summary>
    /// Empty in this stub, so no region behaviors are attached; Prism's factory registers behavior
    /// types by key.
    /// </summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        protected IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

        /// <summary>
        /// Prism's version also attaches default and registered region behaviors; this stub only
        /// creates, names and adapts the region.
        /// </summary>
        public IRegion Initialize(object regionTarget, string regionName)
        {
            IRegion region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _Mappings = new Dictionary<Type, IRegionAdapter>();

        /// <summary>
        /// Mapping a type twice replaces the adapter here, while Prism throws an
        /// InvalidOperationException.
        /// </summary>
        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            _Mappings[controlType] = adapter;
        }

        /// <summary>The adapter of the control's type, or of its nearest base type that has one.</summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (_Mappings.TryGetValue(type, out adapter)) return adapter;
            }
            throw new KeyNotFoundException(string.Format("No region adapter for {0}", controlType));
        }
    }
}
