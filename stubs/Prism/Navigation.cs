// Stand-in for Prism 4's region navigation: INavigationAware, the navigation service and its journal.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
        {
            NavigationService = navigationService;
            Uri = uri;
            string target = uri.OriginalString;
            int queryStart = target.IndexOf('?');
            Parameters = new UriQuery(queryStart < 0 ? string.Empty : target.Substring(queryStart));
        }

        public IRegionNavigationService NavigationService { get; private set; }

        public Uri Uri { get; private set; }

        public UriQuery Parameters { get; private set; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result, Exception error)
        {
            Context = context;
            Result = result;
            Error = error;
        }

        public NavigationContext Context { get; private set; }

        public bool? Result { get; private set; }

        public Exception Error { get; private set; }
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        IRegionNavigationJournal Journal { get; }

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        bool CanGoForward { get; }

        void GoBack();

        void GoForward();
    }

    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly RegionNavigationJournal _Journal;

        public RegionNavigationService(IRegion region)
        {
            Region = region;
            _Journal = new RegionNavigationJournal(this);
        }

        public IRegion Region { get; private set; }

        public IRegionNavigationJournal Journal
        {
            get { return _Journal; }
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            // Calls back synchronously, with no IConfirmNavigationRequest check and no Navigating,
            // Navigated or NavigationFailed events, all of which Prism's navigation service has.
            navigationCallback(Navigate(target, true));
        }

        internal NavigationResult Navigate(Uri target, bool recordInJournal)
        {
            NavigationContext context = new NavigationContext(this, target);
            try
            {
                string viewName = target.OriginalString.Split('?')[0];
                object view = Region.Views.FirstOrDefault(candidate => IsCandidate(candidate, viewName) && AcceptsNavigation(candidate, context))
                    ?? ServiceLocator.Current.GetInstance<object>(viewName);
                if (!Region.Views.Contains(view))
                {
                    Region.Add(view);
                }

                foreach (object active in Region.ActiveViews.Where(active => active != view).ToList())
                {
                    foreach (INavigationAware aware in NavigationAwareParts(active))
                    {
                        aware.OnNavigatedFrom(context);
                    }
                }
                Region.Activate(view);
                foreach (INavigationAware aware in NavigationAwareParts(view))
                {
                    aware.OnNavigatedTo(context);
                }

                if (recordInJournal)
                {
                    _Journal.RecordNavigation(target);
                }
                return new NavigationResult(context, true, null);
            }
            catch (Exception ex)
            {
                return new NavigationResult(context, false, ex);
            }
        }

        private bool IsCandidate(object view, string viewName)
        {
            return view == Region.GetView(viewName) || view.GetType().Name == viewName || view.GetType().FullName == viewName;
        }

        private static bool AcceptsNavigation(object view, NavigationContext context)
        {
            return NavigationAwareParts(view).All(aware => aware.IsNavigationTarget(context));
        }

        /// <summary>The view and its DataContext, where they are INavigationAware.</summary>
        private static IEnumerable<INavigationAware> NavigationAwareParts(object view)
        {
            var dataContext = view.GetType().GetProperty("DataContext");
            object[] parts = { view, dataContext == null ? null : dataContext.GetValue(view, null) };
            return parts.OfType<INavigationAware>().Distinct().ToList();
        }
    }

    /// <summary>
    /// Prism's journal also exposes CurrentEntry and Clear and stores journal entries rather than
    /// bare Uris; this stub has neither member.
    /// </summary>
    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly RegionNavigationService _NavigationService;
        private readonly Stack<Uri> _BackStack = new Stack<Uri>();
        private readonly Stack<Uri> _ForwardStack = new Stack<Uri>();
        private Uri _Current;

        public RegionNavigationJournal(RegionNavigationService navigationService)
        {
            _NavigationService = navigationService;
        }

        public bool CanGoBack
        {
            get { return _BackStack.Count > 0; }
        }

        public bool CanGoForward
        {
            get { return _ForwardStack.Count > 0; }
        }

        internal void RecordNavigation(Uri uri)
        {
            if (_Current != null)
            {
                _BackStack.Push(_Current);
            }
            _Current = uri;
            _ForwardStack.Clear();
        }

        public void GoBack()
        {
            Move(_BackStack, _ForwardStack);
        }

        public void GoForward()
        {
            Move(_ForwardStack, _BackStack);
        }

        private void Move(Stack<Uri> from, Stack<Uri> to)
        {
            if (from.Count == 0) return;
            Uri target = from.Peek();
            if (_NavigationService.Navigate(target, false).Result == true)
            {
                from.Pop();
                to.Push(_Current);
                _Current = target;
            }
        }
    }
}
