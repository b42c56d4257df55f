/*
 * Drives one user's zone of a shared screen, identified by Position. It owns the current page, the
 * back journal, the open popup, the tab bar and the ad shown on activation. Navigation, popup and
 * ad events from the aggregator are filtered to this Position and handled on the UI thread, while
 * cart updates arrive from every position. Pages come from MEF export factories matched by
 * metadata name; each navigation records the old page, closes a popup and swaps CurrentView. Load
 * must run before any command or event, because it sets CurrentView, Journal and Details, which
 * the handlers use without null checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Selrolio.Core.Cart;
using Selrolio.Core.ViewModels.UiElements;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Selrolio.Data.Navigation.Models;
using Selrolio.Data.Order.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Action = Selrolio.Data.Navigation.Events.Action;

namespace Selrolio.Core.ViewModels.User
{
    /// <summary>
    /// NonShared, so each zone gets its own instance, journal reference and page instances.
    /// </summary>
    [Export(typeof(IUserModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserZoneViewModel : BindableBase, IUserModel, IPositioned
    {
        private ObservableCollection<TabButtonViewModel> _mainTabList;
        private TabButtonViewModel _selectedTab;
        private object _stickyPanel;
        private IMenuPage _currentViewBase;
        /// <summary>
        /// OldView holds the page being left; it is assigned just before CurrentView is replaced.
        /// </summary>
        private IMenuPage _oldView;
        private IPopup _currentPopup;
        private Awesomium.Core.WebSession _session;
        private List<AdsModel> _ads;
        /// <summary>
        /// Null means no ad is shown. It is set when the zone opens and read by OnAdsEvent for the
        /// click URL.
        /// </summary>
        private AdsModel _currentAd;

        public int Position { get; set; }
        public ICommand GoBack { get; set; }

        public IEventAggregator EventAggregator { get; set; }
        public JournalService Journal { get; set; }

        /// <summary>
        /// Exactly one factory per page name is expected, because lookup uses Single on
        /// Metadata.Name.
        /// </summary>
        [ImportMany]
        public IEnumerable<ExportFactory<IMenuPage, IPageMetadata>> Pages { get; set; }

        public TabButtonViewModel SelectedTab
        {
            get { return this._selectedTab; }
            set { this.SetProperty(ref this._selectedTab, value); }
        }

        public object StickyPanel
        {
            get { return this._stickyPanel; }
            set { this.SetProperty(ref this._stickyPanel, value); }
        }

        public IMenuPage CurrentView
        {
            get { return this._currentViewBase; }
            set { this.SetProperty(ref this._currentViewBase, value); }
        }

        public IMenuPage OldView
        {
            get { return this._oldView; }
            set { this.SetProperty(ref this._oldView, value); }
        }

        public IPopup CurrentPopup
        {
            get { return this._currentPopup; }
            set { this.SetProperty(ref this._currentPopup, value); }
        }

        public Awesomium.Core.WebSession Session
        {
            get { return this._session; }
            set { this.SetProperty(ref this._session, value); }
        }

        public List<AdsModel> Ads {
            get { return this._ads; }
            set { this.SetProperty(ref this._ads, value); }
        }

        public AdsModel CurrentAd
        {
            get { return this._currentAd; }
            set { this.SetProperty(ref this._currentAd, value); }
        }

        [Import("OptionSelection", typeof(IPopup))]
        public IPopup<ProductModel, ProductModel> Option { get; set; }


        /// <summary>
        /// Resolved through the "FullscreenAd" contract. Load copies Position into it so that its
        /// ad events pass this zone's filter.
        /// </summary>
        [Import("FullscreenAd")]
        public IPositioned AdViewModel { get; set; }

        public ObservableCollection<TabButtonViewModel> MainTabList
        {
            get { return this._mainTabList; }
            set { this.SetProperty(ref this._mainTabList, value); }
        }

        /// <summary>
        /// Assigned in Load from the per-position UserDetailsManager; the zone-state commands
        /// dereference it.
        /// </summary>
        public UserDetails Details { get; set; }

        // DEFAULT

        /// <summary>
        /// Constructor
        /// </summary>
        [ImportingConstructor]
        public UserZoneViewModel(IEventAggregator eventAggregator)
        {
            this.EventAggregator = eventAggregator;
            this.ActivateUserZone = new DelegateCommand(this.OnActivate);
            this.MainTabTouchCommand = new DelegateCommand<TabButtonViewModel>(this.OnActivateMainTab);
            // Deactivate always closes the zone. Reduce maps Maximized to Reduced, and every other
            // state, including Closed, to Maximized.
            this.DeactivateUserZone = new DelegateCommand(() => this.Details.ZoneState = UserZoneState.Closed);
            this.ReduceUserZone = new DelegateCommand(() => this.Details.ZoneState = this.Details.ZoneState == UserZoneState.Maximized
                                                                                         ? UserZoneState.Reduced
                                                                                         : UserZoneState.Maximized);

            this.CartClicked = new DelegateCommand(this.OnCartClicked);
            this.GoBack = new DelegateCommand(this.OnGoBack);
            this.ClosePopup = new DelegateCommand(this.OnClosePopup);

            // The filter reads Position at publish time, so setting Position after construction
            // still routes events correctly. The false argument makes the subscription hold this
            // instance weakly.
            this.EventAggregator.GetEvent<NavigationRequestedEvent>()
                .Subscribe(this.OnNavigationRequested, ThreadOption.UIThread, false, nav => nav.Position == this.Position);
            this.EventAggregator.GetEvent<PopupRequestedEvent>()
                .Subscribe(this.OnPopupRequested, ThreadOption.UIThread, false, nav => nav.Position == this.Position);
            this.EventAggregator.GetEvent<AdsEvent>()
                .Subscribe(this.OnAdsEvent, ThreadOption.UIThread, false, nav => nav.Position == this.Position);
            // No filter here: every zone receives every cart update, and OnCartUpdated picks out
            // its own entry.
            this.EventAggregator.GetEvent<CartUpdatedEvent>().Subscribe(this.OnCartUpdated);

            // INITS

            this._mainTabList = new ObservableCollection<TabButtonViewModel>();
            // Icons come from application resources keyed on MainScreen; "as" yields null when a
            // key is missing or is not a StreamGeometry.
            this._mainTabList.Add(new TabButtonViewModel()
            {
                TabName = "Carte",
                ActionToExecute = this.OnActivateOrGoHome,

                Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "CartIcon")) as StreamGeometry
            });
            // The web-app tabs publish through the aggregator rather than calling
            // OnNavigationRequested, and this zone receives the request through its own filter.
            // OnActivate then maximizes the zone.
            this._mainTabList.Add(new TabButtonViewModel()
            {
                TabName = "Jeux",
                ActionToExecute = () =>
                {
                    this.EventAggregator.GetEvent<NavigationRequestedEvent>()
                        .Publish(new NavigationRequestedEventArgs()
                        {
                            Position = this.Position,
                            Destination = new Route("ExternalWebApp")
                            {
                                Parameters = 
                                {
// @formatter:off
                                    {"url", "http://www8.agame.com/mirror/html5/l/Let+Me+Grow/en_US/index.html?gp=1&siteid=79&channelid=2&siteLocale=en-US&spilStorageId=49492767692"},
// @formatter:on
                                    {"tempCookies", true.ToString()},
                                }
                            }
                        });
                    this.OnActivate();
                },
                Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "GameIcon")) as StreamGeometry
            });
            this._mainTabList.Add(new TabButtonViewModel()
            {
                TabName = "A propos",
                ActionToExecute = () =>
                {
                    this.EventAggregator.GetEvent<NavigationRequestedEvent>()
                        .Publish(new NavigationRequestedEventArgs()
                        {
                            Position = this.Position,
                            Destination = new Route("About")
                        });
                    this.OnActivate();
                },
                Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "AboutIcon")) as StreamGeometry
            });
            // Only starts an external program; the zone is neither navigated nor maximized.
            this._mainTabList.Add(new TabButtonViewModel()
            {
                TabName = "Jeu multijoueur",
                ActionToExecute = () => this.LaunchFullscreenGame(),
                Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "GameMultiIcon")) as StreamGeometry
            });
            this._mainTabList.Add(new TabButtonViewModel()
            {
                TabName = "Expressyon",
                ActionToExecute = () =>
                {
                    this.EventAggregator.GetEvent<NavigationRequestedEvent>()
                        .Publish(new NavigationRequestedEventArgs()
                        {
                            Position = this.Position,
                            Destination = new Route("ExternalWebApp")
                            {
                                Parameters =
                                {
// @formatter:off
                                    {"url", "https://www.expressyon.com/survey/#/web?w=1&k=SURVEY_KEY_PLACEHOLDER&id=103"},
// @formatter:on
                                    {"tempCookies", true.ToString()},
                                }
                            }
                        });
                    this.OnActivate();
                },
                Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(MainScreen), "ExpressyonIcon")) as StreamGeometry
            });

            // Ads is loaded once per instance; SelectRandomAd gives no ad (null) if this list is
            // empty.
            this.Ads = AdsService.GetAds().ToList();
        }

        /// <summary>
        /// Clicked navigates directly, bypassing the aggregator, to CurrentAd.Url, so CurrentAd
        /// must be non-null when a click arrives.
        /// </summary>
        private void OnAdsEvent(AdsEventArgs info)
        {
            switch (info.Action)
            {
                case Action.Clicked:
                    this.OnNavigationRequested(new NavigationRequestedEventArgs()
                    {
                        Position = this.Position,
                        Destination = new Route("ExternalWebApp")
                        {
                            Parameters =
                            {
                                {"url", this.CurrentAd.Url},
                            }
                        }
                    });
                    // Cleared even when OnNavigationRequested returned early because the page was
                    // the same or an uncancelable popup was open.
                    this.CurrentAd = null;
                    break;

                case Action.Closed:
                    this.CurrentAd = null;
                    break;
                default:
                    // Only Clicked and Closed are handled; any other Action value throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public ICommand ActivateUserZone { get; set; }

        public ICommand DeactivateUserZone { get; set; }

        public ICommand ReduceUserZone { get; set; }

        public ICommand CartClicked { get; set; }

        public ICommand MainTabTouchCommand { get; set; }

        public ICommand ClosePopup { get; set; }

        // METHODS

        private void LaunchFullscreenGame()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Resolves to the application base directory plus GroupQuiz\GroupQuiz.exe, so the game
            // must be deployed beside the app.
            Process.Start(Path.Combine(baseDirectory, "GroupQuiz", "GroupQuiz.exe"));
        }

        private void OnActivateMainTab(TabButtonViewModel tab)
        {
            // The tab is marked selected before its action runs.
            this.SelectedTab = tab;
            tab.ActionToExecute();
        }

        private void OnPopupRequested(PopupRequestedEventArgs args)
        {
            // Only one popup is kept: any earlier one is closed before it is replaced.
            if (this.CurrentPopup != null)
            {
                this.CurrentPopup.Close();
            }

            this.CurrentPopup = args.Popup;
            this.CurrentPopup.Position = args.Position;
            this.CurrentPopup.Open();
            // The handler is attached after Open, so a PopupClosed raised during Open is not seen
            // here.
            this.CurrentPopup.PopupClosed += this.CurrentPopup_PopupClosed;
        }

        private void CurrentPopup_PopupClosed(object sender, PopupClosedEventArgs e)
        {
            // Clears the popup only when the closing position matches; otherwise the handler stays
            // attached.
            if (this.CurrentPopup.Position == e.Position)
            {
                this.CurrentPopup.PopupClosed -= this.CurrentPopup_PopupClosed;
                this.CurrentPopup = null;
            }
        }

        /// <summary>
        /// Relays each Details state change to the aggregator, tagged with this zone's Position.
        /// </summary>
        private void Details_StateChanged(object sender, StateChangedEventArgs e)
        {
            this.EventAggregator.GetEvent<UserZoneStateChangedEvent>()
                .Publish(new UserZoneStateChangedEventArgs()
                {
                    Position = this.Position,
                    OldState = e.OldState,
                    NewState = e.NewState
                });
        }

        private void OnActivateOrGoHome()
        {
            if (this.Details.ZoneState == UserZoneState.Closed)
            {
                this.OnActivate();
            }
            else
            {
                this.OnGoHome();
            }
        }

        /// <summary>
        /// A missing ShowAds setting counts as true. Any other value must parse as a boolean, or
        /// Convert.ToBoolean throws FormatException.
        /// </summary>
        private void OnActivate()
        {
            var showAds = ConfigurationManager.AppSettings["ShowAds"];
            if (showAds == null || Convert.ToBoolean(showAds))
            {
                // An ad is picked only when the zone is entering Maximized, so touching a tab
                // while already maximized shows no new ad.
                if (this.Details.ZoneState != UserZoneState.Maximized)
                {
                    this.CurrentAd = this.SelectRandomAd();
                }
            }

            // Maximizing comes after the ad choice, because that choice depends on the previous
            // state.
            this.Details.ZoneState = UserZoneState.Maximized;
        }

        public AdsModel SelectRandomAd()
        {
            // @formatter:off
            Random rnd = new Random();
            // With 3 ads, Next(0, 3) returns 0, 1 or 2, and Skip then FirstOrDefault yields that
            // ad. With no ads, Next(0, 0) returns 0 and FirstOrDefault gives null.
            return this.Ads.Skip(rnd.Next(0, this.Ads.Count)).FirstOrDefault();
            // @formatter:on
        }

        private void OnGoBack()
        {
            if (!this.Journal.CanGoBack())
            {
                return;
            }

            // GetPreviousPage is only reached after CanGoBack, and the request is marked Back
            // so OnNavigationRequested does not push it onto the journal again.
            Route page = this.Journal.GetPreviousPage();
            this.EventAggregator.GetEvent<NavigationRequestedEvent>()
                .Publish(new NavigationRequestedEventArgs()
                {
                    Destination = page,
                    Position = this.Position,
                    Direction = Direction.Back
                });
        }

        private void OnGoHome()
        {
            this.EventAggregator.GetEvent<NavigationRequestedEvent>()
                .Publish(new NavigationRequestedEventArgs()
                {
                    Position = this.Position,
                    Destination = new Route("MenuHome")
                });
        }

        private void OnCartClicked()
        {
            this.OnNavigationRequested(new NavigationRequestedEventArgs()
            {
                Position = this.Position,
                Destination = new Route("SummaryValidation")
                {
                    Bag = this.Details.Cart
                }
            });
        }

        /// <summary>
        /// Single throws if no export, or more than one, carries the route name. Position and Page
        /// are set before the caller runs Init.
        /// </summary>
        private IMenuPage GetAndInitViewModelByPage(Route page)
        {
            // @formatter:off
            var newView = this.Pages.Single(p => p.Metadata.Name == page.Name).CreateExport().Value;
            // @formatter:on
            newView.Position = this.Position;
            newView.Page = page;
            return newView;
        }

        private void OnNavigationRequested(NavigationRequestedEventArgs requested)
        {
            // Navigating to the current FullPath does nothing. Because of short-circuiting, the
            // popup check, and its Whizz, only run when the destination differs.
            if (this.CurrentView.Page.FullPath == requested.Destination.FullPath || this.CannotSkipPopup())
            {
                return;
            }
            // Forward requests push the page being left. Back requests were already popped from
            // the journal.
            if (requested.Direction != Direction.Back)
            {
                this.Journal.AddPage(this.CurrentView.Page);
            }

            // Reached only when any popup is cancelable, since CannotSkipPopup has already
            // returned false.
            if (this.CurrentPopup != null)
            {
                this.CurrentPopup.Close();
            }

            // Order matters. The old view is told it is leaving before it moves to OldView, and
            // the new view is created, stored and only then initialized, and its StickyPanel is
            // copied last.
            this.CurrentView.OnNavigateAway();
            this.OldView = this.CurrentView;
            this.CurrentView = this.GetAndInitViewModelByPage(requested.Destination);
            this.CurrentView.Init();
            this.StickyPanel = this.CurrentView.StickyPanel;
        }

        private bool CannotSkipPopup()
        {
            // An uncancelable popup is made to Whizz and blocks both navigation and closing.
            if (this.CurrentPopup != null && !this.CurrentPopup.IsCancelable)
            {
                this.CurrentPopup.Whizz();
                return true;
            }
            return false;
        }

        private void OnClosePopup()
        {
            if (!this.CannotSkipPopup())
            {
                this.CurrentPopup.Close();
            }
        }

        private void OnCartUpdated(CartUpdatedEventArgs cartArgs)
        {
            this.Details.Cart = cartArgs.Cart;
            // For each entry the Key is a position and the Value is a collection. A missing entry
            // yields a default pair with a null Value, so count is null.
            var count = this.Details.Cart.SingleOrDefault(c => c.Key == this.Position)
                                .Value?.Count;
            // Counts of zero or null become null; for example, 3 items give 3, and an empty cart
            // gives null.
            this.Details.ItemsInCart = count > 0 ? count : null;

            // The shared CartManager is updated after this zone's Details.
            CartManager.GetInstance().UpdateCart(cartArgs, this.Details.Cart);
        }

        public void Load()
        {
            // The home page is built before Journal and Details are fetched, so its Init runs
            // without them.
            this.CurrentView = this.GetAndInitViewModelByPage(new Route("MenuHome"));
            this.CurrentView.Init();
            this.StickyPanel = this.CurrentView.StickyPanel;
            this.Journal = JournalManager.GetInstance(this.Position);
            this.Details = UserDetailsManager.GetInstance(this.Position);
            this.Details.StateChanged += this.Details_StateChanged;
            // Details is a per-position shared instance; the handler is attached first so this
            // reset to Closed is also published.
            this.Details.ZoneState = UserZoneState.Closed;
            this.AdViewModel.Position = this.Position;

            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                // Subfolders of the base directory matching "temp-?" are removed recursively. Any
                // failure is written to the console and Load continues.
                foreach (string directory in Directory.GetDirectories(baseDirectory, "temp-?"))
                {
                    Directory.Delete(directory, true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // A first ad is chosen on load when the ShowAds setting allows it, as in OnActivate.
            var showAds = ConfigurationManager.AppSettings["ShowAds"];
            // Unlike OnActivate, no zone-state check is made, so a first ad is picked on every
            // Load.
            if (showAds == null || Convert.ToBoolean(showAds))
            {
                this.CurrentAd = this.SelectRandomAd();
            }
        }

        public void Unload()
        {
            // Only the Details handler is detached; the aggregator subscriptions made in the
            // constructor are weak and are not removed here.
            this.Details.StateChanged -= this.Details_StateChanged;
        }
    }
}
