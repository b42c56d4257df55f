/*
 * Wraps an embedded browser (the `browser` element, whose event types come from CefGlue's WPF
 * layer) in a touch control with a movable navigation bar, link buttons read from configuration
 * and an on-screen keyboard. The constructor reads app settings for the title, favicon, link
 * buttons and URL editing, hooks browser, size and load events, and builds the keyboard through
 * MEF. Browser events that arrive off the UI thread are posted to the Dispatcher before they touch
 * bound properties or elements. Virtual keyboard presses become routed key or text-input events,
 * sent to the URL TextBox while IsUrlFocused is true and to the browser otherwise. The show
 * animation, SetKeyboardPosition and HideKeyboard all rely on the keyboard's RenderTransform being
 * the TransformGroup from InitializeKeyboard, whose second child is a TranslateTransform.
 */
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Bellabex.Tools.VirtualKeyboard;
using Bellabex.Tools.VirtualKeyboard.Event;
using Bellabex.Tools.VirtualKeyboard.View;
using Bellabex.Tools.VirtualKeyboard.ViewModel;
using Ixrotor.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Ixrotor.Annotations;
using Keyboard = System.Windows.Input.Keyboard;

namespace Ixrotor.Views.Browser
{
    public partial class VirtualBrowser : UserControl, IDisposable, INotifyPropertyChanged
    {
        private string _currentUrl;
        /// <summary>
        /// URL the browser currently shows. Unlike the other properties, the setter always raises
        /// PropertyChanged, even when the value has not changed, and writes the value to the
        /// console.
        /// </summary>
        public string CurrentUrl
        {
            get { return _currentUrl; }
            set
            {
                _currentUrl = value;
                Console.WriteLine("current Url set = " + value);
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Created on first read by the LinkButtons getter, so the constructor can add to it
        /// without assigning a collection first.
        /// </summary>
        private ObservableCollection<LinkButton> _linkButtons;

        /// <summary>
        /// Buttons built from the linkButtons config section, whose visual states UpdateLinksState
        /// switches. Only assigning a new collection raises a notification here, which is why the
        /// constructor raises "LinkButtons" itself after each Add.
        /// </summary>
        public ObservableCollection<LinkButton> LinkButtons
        {
            get
            {
                if(_linkButtons == null)
                    {
                    _linkButtons = new ObservableCollection<LinkButton>();
                   
                    }

                return _linkButtons;
            }
            set
            {
                _linkButtons = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Distance the keyboard slides up when shown. SetKeyboardPosition parks it this far below
        /// its resting spot, and the show animation runs Y from 0 to minus this value.
        /// InitializeKeyboard copies the value into the animation once, so a later change moves the
        /// resting spot but not the animation's end point.
        /// </summary>
        public double KeyboardTranslationRange { get; set; }
        /// <summary>
        /// Gap between the bottom of the fully shown keyboard and the bottom of KeyboardCanvas.
        /// </summary>
        public double KeyboardBottomMargin { get; set; }
        /// <summary>
        /// Created in InitializeKeyboard; it stays null in design mode, so the keyboard methods are
        /// only usable outside the designer.
        /// </summary>
        public VirtualKeyboardView VirtualKeyboard { get; set; }

        private static readonly Duration TranslateAnimationDuration = new Duration(new TimeSpan(0, 0, 0, 1));

        /// <summary>
        /// BackEase in EaseOut mode with a small amplitude overshoots slightly past the end point
        /// and settles back.
        /// </summary>
        private static readonly EasingFunctionBase EasingFunction = new BackEase()
        {
            Amplitude = .2,
            EasingMode = EasingMode.EaseOut
        };

        /// <summary>
        /// Raised through OnSplitScreenTouchDown.
        /// </summary>
        public event EventHandler<EventArgs> SplitScreenTouchDown;

        /// <summary>
        /// Height left for the page once the bar is taken away. It has no setter, so a notification
        /// is raised by hand when the control or the bar resizes. Example: ActualHeight 1080 and a
        /// 61-pixel bar give 1019. In the designer, fixed values stand in for a 1080-pixel screen.
        /// </summary>
        public double BrowserHeight
        {
            get
            {
                var bar = BrowserBar;
                if (bar != null)
                {
                    if (DesignerProperties.GetIsInDesignMode(this))
                    {
                        return 1080 - 61;
                    }

                    return ActualHeight - bar.ActualHeight;
                }
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return 1080;
                }
                return ActualHeight;
            }
        }

        private bool _isSplitted;

        /// <summary>
        /// IsSplitted, IsZoomed and IsLoading skip the notification when the new value equals the
        /// old one.
        /// </summary>
        public bool IsSplitted
        {
            get { return _isSplitted; }
            set
            {
                if (value.Equals(_isSplitted)) return;
                _isSplitted = value;
                OnPropertyChanged();
            }
        }


        private bool _isZoomed;
        /// <summary>
        /// True whenever the browser's ZoomLevel differs from 1; it is kept in step by
        /// BrowserOnPropertyChanged and never set directly by the zoom methods.
        /// </summary>
        public bool IsZoomed
        {
            get { return _isZoomed; }
            set
            {
                if (value.Equals(_isZoomed)) return;
                _isZoomed = value;
                OnPropertyChanged();
            }
        }

        private bool _isLoading;

        /// <summary>
        /// Mirrors the browser's loading flag; it is always written on the UI thread inside
        /// BrowserOnLoadingStateChange.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (value.Equals(_isLoading)) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        private string _favIconUrl;
        /// <summary>
        /// The constructor seeds this from the FavIconUrl setting or a default prefix.
        /// BrowserOnPropertyChanged replaces it with the browser's value only when that setting is
        /// blank.
        /// </summary>
        public string FavIconUrl
        {
            get
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return "http://www.google.com/s2/favicons?domain=http://www.google.com";
                }
                return _favIconUrl;
            }
            set
            {
                if (value == _favIconUrl) return;
                _favIconUrl = value;
                OnPropertyChanged();
            }
        }

        private string _htmlTitle;
        /// <summary>
        /// Title shown in the bar. A non-blank Title setting is kept for good, and page titles are
        /// used only when that setting is blank.
        /// </summary>
        public string HtmlTitle
        {
            get
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return
                        "Design time bar title !Design time bar title !...Design time bar title !...Design time bar title !...Design time bar title !...e bar title !...e bar title !...e bar title !...Design time bar title !...";
                }
                return _htmlTitle;
            }
            set
            {
                if (value == _htmlTitle) return;
                _htmlTitle = value;
                OnPropertyChanged();
            }
        }

        private string _startUrl;

        /// <summary>
        /// Page opened by GoHome and Restart. No notification is raised. The value is passed on to
        /// the browser only once the browser element exists, which is not the case before
        /// InitializeComponent.
        /// </summary>
        public string StartUrl
        {
            get { return _startUrl; }
            set
            {
                if (value == _startUrl) return;
                _startUrl = value;
                if (browser != null)
                {
                    this.browser.StartUrl = value;
                }
            }
        }

        public void ToggleDuo()
        {
            IsSplitted = !IsSplitted;
        }


        /// <summary>
        /// True while the URL TextBox is being edited, which routes virtual keyboard input to it
        /// instead of the page. Set by TextBlockTouchUp and cleared by TextBoxLostFocus.
        /// </summary>
        public bool IsUrlFocused
        {
            get { return _isUrlFocused; }
            set
            {
                if (_isUrlFocused == value) return;
                _isUrlFocused = value;
                OnPropertyChanged();
            }
        }


       
        /// <summary>
        /// Copies the delegate to a local first, so a subscriber removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        public virtual void OnSplitScreenTouchDown()
        {
            EventHandler<EventArgs> handler = SplitScreenTouchDown;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private Storyboard _showStoryboard;
        private BrowserBarPosition _browserBarPosition;
        private bool _isUrlFocused;

        /// <summary>
        /// Where the bar sits and whether it is hidden. SwapBarPosition and SwapBarBarVisibility
        /// step between its values.
        /// </summary>
        public BrowserBarPosition BrowserBarPosition
        {
            get { return _browserBarPosition; }
            set
            {
                if (value == _browserBarPosition) return;
                _browserBarPosition = value;
                // Each position is a state of LayoutRoot (none before InitializeComponent: the
                // XAML starts at Bottom).
                if (LayoutRoot != null) VisualStateManager.GoToElementState(LayoutRoot, value.ToString(), true);
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Order matters here. The properties are set before InitializeComponent, so the bar state
        /// is not applied yet. The keyboard is built after InitializeComponent because
        /// InitializeKeyboard adds it to KeyboardCanvas. Blank or whitespace settings count as
        /// missing and fall back to defaults.
        /// </summary>
        public VirtualBrowser()
        {
            KeyboardBottomMargin = 20;
            KeyboardTranslationRange = 500;
            BrowserBarPosition = BrowserBarPosition.Bottom;
            IsSplitted = false;
            IsLoading = false;

     
            FavIconUrl = !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["FavIconUrl"]) ? ConfigurationManager.AppSettings["FavIconUrl"] : "http://www.google.com/s2/favicons?domain=";
            HtmlTitle = !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["Title"]) ? ConfigurationManager.AppSettings["Title"] : "";
            InitializeComponent();
            // In the designer, no handlers are attached and the browser is never subscribed to.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Once loaded, the host window exists, and its Closing event disposes the browser.
                // Sizes are known at this point, so the keyboard can be placed.
                this.Loaded += (s, e) =>
               {
                   var window = Window.GetWindow(this);

                   if (window != null)
                   {
                       window.Closing += (s1, e1) => this.Dispose();
                   }

                   SetKeyboardPosition();
              
               };
                // Control resizes update the keyboard position, BrowserHeight and the storyboard
                // key frames. Bar resizes update BrowserHeight only.
                SizeChanged += OnSizeChanged;
                BrowserBar.SizeChanged += OnBrowserBarOnSizeChanged;
                KeyboardCanvas.SizeChanged += KeyboardCanvasOnSizeChanged;
                browser.FocusedNodeChanged += BrowserOnFocusedNodeChanged;
                browser.LoadingStateChange += BrowserOnLoadingStateChange;
                browser.PropertyChanged += BrowserOnPropertyChanged;
            }
            // Runs in design mode too, but returns at once there.
            InitializeKeyboard();

            var linkButtons = ConfigurationManager.GetSection("linkButtons") as NameValueCollection ?? new NameValueCollection();
            // Each key is a button label and its value is the target URL (no section, no buttons).
            // A touch on the button navigates through GoToUrl, which also hides the keyboard.
            foreach (string key in linkButtons.AllKeys)
            {
                var url = linkButtons.Get(key);
                var linkButton = new LinkButton(key, url);
                // OnTouchProcess receives GoToUrl, so a touch handled by the button's view model
                // navigates this browser.
                var bindingContext = linkButton.DataContext as LinkButtonViewModel;
                bindingContext.OnTouchProcess=GoToUrl;

                LinkButtons.Add(linkButton);

                OnPropertyChanged("LinkButtons");
            
            }



            // The URL becomes touch-editable only when IsUrlEditable reads as true. Because of the
            // && short-circuit, bool.Parse runs only after TryParse has succeeded with true, so a
            // malformed value skips the block instead of throwing. A touch on the text block or on
            // the TextBox then enters edit mode.
            if (!string.IsNullOrEmpty(ConfigurationSettings.AppSettings["IsUrlEditable"]))
            {
                bool isUrlEditable;
                bool.TryParse(ConfigurationSettings.AppSettings["IsUrlEditable"], out isUrlEditable);
                if (isUrlEditable && bool.Parse(ConfigurationSettings.AppSettings["IsUrlEditable"]))
                {
                    textBlock1.TouchUp += TextBlockTouchUp;
                    TextBox.TouchUp+= TextBlockTouchUp;
                }
            }
        }

        /// <summary>
        /// Hides the keyboard before navigating. Link buttons use this, and so does
        /// TBOnKeyDownHandler when Return is pressed in the URL box.
        /// </summary>
        public void GoToUrl(string url)
        {

            
            HideKeyboard();
            browser.NavigateTo(url);
        }

        private void KeyboardCanvasOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            SetKeyboardPosition();
        }

        /// <summary>
        /// Centres the keyboard horizontally and parks it KeyboardTranslationRange below its
        /// resting place. Example: canvas 1000 high, keyboard 300, margin 20, range 500 gives Top =
        /// 1000 - 300 - 20 + 500 = 1180, below the canvas. With Y at -500 its visible bottom sits
        /// at 980, which is 20 above the bottom. It returns early while the canvas has no height
        /// yet. If the keyboard is visible, the translation snaps to its final position and any X
        /// offset is dropped.
        /// </summary>
        private void SetKeyboardPosition()
        {
            if (KeyboardCanvas.ActualHeight == 0) return;
            Canvas.SetTop(VirtualKeyboard, KeyboardCanvas.ActualHeight - VirtualKeyboard.Height - KeyboardBottomMargin + KeyboardTranslationRange);
            Canvas.SetLeft(VirtualKeyboard, (KeyboardCanvas.ActualWidth / 2) - (VirtualKeyboard.Width / 2));
            if (VirtualKeyboard.IsVisible)
            {
                ((TranslateTransform)((TransformGroup)VirtualKeyboard.RenderTransform).Children[1]).Y = -KeyboardTranslationRange;
                ((TranslateTransform)((TransformGroup)VirtualKeyboard.RenderTransform).Children[1]).X = 0;
            }
        }

        /// <summary>
        /// Title and favicon follow the page only when their settings are blank. Whatever property
        /// changed, ZoomLevel included, CurrentUrl and the link highlights are refreshed
        /// afterwards.
        /// </summary>
        private void BrowserOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "ZoomLevel")
            {
                IsZoomed = browser.ZoomLevel != 1;

            }
            if (propertyChangedEventArgs.PropertyName == "HtmlTitle" && string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["Title"]) )
            {
                HtmlTitle = browser.HtmlTitle;
            }

            if(propertyChangedEventArgs.PropertyName == "FavIconUrl" && string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["FavIconUrl"]) )
            {
                FavIconUrl = browser.FavIconUrl;
            }

            // Off the UI thread, the URL and link highlight update is posted to the dispatcher and
            // this call ends there.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                     (Action)(() =>
                                                                  {
                                                                          CurrentUrl = browser.currentUrl;
                                                                          UpdateLinksState(browser.currentUrl);
                                                                     
                                                                  })
                    );
                return;
            }
           
            CurrentUrl = browser.currentUrl;
            UpdateLinksState(browser.currentUrl);
           
        }

        /// <summary>
        /// The button states and IsLoading are always posted to the UI thread. When a load starts,
        /// URL edit mode is left through TextBoxLostFocus. CurrentUrl is set outside the posted
        /// action, on the thread that raised the event.
        /// </summary>
        private void BrowserOnLoadingStateChange(object sender, Xilium.CefGlue.WPF.LoadingStateChangeEventArgs loadingStateChangeEventArgs)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                {
                                                                                    BackBrowserButton.IsEnabled =
                                                                                        loadingStateChangeEventArgs.CanGoBack;
                                                                                    ForwardBrowserButton.IsEnabled =
                                                                                        loadingStateChangeEventArgs.CanGoForward;
                                                                                    IsLoading = loadingStateChangeEventArgs.IsLoading;

                                                                                    if (loadingStateChangeEventArgs.IsLoading)
                                                                                    {
                                                                                        TextBoxLostFocus();
                                                                                    }
                                                                                }));
           
            CurrentUrl = browser.currentUrl;
            
        }

        /// <summary>
        /// Each navigation method hides the keyboard first. GoBack and GoForward act only when the
        /// browser reports that history is available.
        /// </summary>
        public void GoHome()
        {
            HideKeyboard();
            this.browser.NavigateTo(StartUrl);
        }

        public void GoBack()
        {
            HideKeyboard();
            if (this.browser.CanGoBack())
                this.browser.GoBack();
        }

        public void GoForward()
        {
            HideKeyboard();
            if (this.browser.CanGoForward())
            this.browser.GoForward();
        }

        public void Refresh()
        {
            HideKeyboard();
            this.browser.Refresh();
        }

        /// <summary>
        /// IsZoomed is not cleared here; it follows once the browser raises its ZoomLevel change.
        /// </summary>
        public void ResetZoom()
        {
            this.browser.ZoomLevel = 1;
        }

        /// <summary>
        /// Shows or hides the bar while keeping it on the same side, for example Top to TopHidden
        /// and back. Any other value is left unchanged.
        /// </summary>
        public void SwapBarBarVisibility()
        {
            switch (BrowserBarPosition)
            {
                case BrowserBarPosition.TopHidden:
                    BrowserBarPosition = BrowserBarPosition.Top;
                    break;
                case BrowserBarPosition.BottomHidden:
                    BrowserBarPosition = BrowserBarPosition.Bottom;
                    break;
                case BrowserBarPosition.Top:
                    BrowserBarPosition = BrowserBarPosition.TopHidden;
                    break;
                case BrowserBarPosition.Bottom:
                    BrowserBarPosition = BrowserBarPosition.BottomHidden;
                    break;
            }
         

        }
        /// <summary>
        /// Moves only a visible bar between Top and Bottom; a hidden bar keeps its position.
        /// </summary>
        public void SwapBarPosition()
        {
            switch (BrowserBarPosition)
            {
                case BrowserBarPosition.Top:
                    BrowserBarPosition = BrowserBarPosition.Bottom;
                    break;
                case BrowserBarPosition.Bottom:
                    BrowserBarPosition = BrowserBarPosition.Top;
                    break;
            }

        }


        private void OnBrowserBarOnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            OnPropertyChanged("BrowserHeight");
        }

        /// <summary>
        /// Rewrites the first key frame of four named storyboards so the bar-hiding target equals
        /// the new height minus browserTopBar.Height. For example, 1080 - 61 = 1019. A missing
        /// resource or an element of another type is skipped by the as/null checks.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            // Set Virtual keyboard position on SizeChange
            SetKeyboardPosition();
            // Update browserheight
            OnPropertyChanged("BrowserHeight");
            // Fix hardcoded resolution
            var sb = this.Resources["StoryBoardHideBottomBar"] as Storyboard;
            if (sb != null)
            {
                // This storyboard's height animation is its fifth child; the other three use their
                // first child.
                var animation = sb.Children[4] as DoubleAnimationUsingKeyFrames;
                if (animation != null)
                {
                    var keyFrame = animation.KeyFrames[0] as EasingDoubleKeyFrame;
                    if (keyFrame != null)
                        keyFrame.Value = args.NewSize.Height - browserTopBar.Height;
                }
            }


            var sb1 = this.Resources["BottomBarToBottomBarHiddenStoryboard"] as Storyboard;
            if (sb1 != null)
            {
                var animation1 = sb1.Children[0] as DoubleAnimationUsingKeyFrames;
                if (animation1 != null)
                {
                    var keyFrame1 = animation1.KeyFrames[0] as EasingDoubleKeyFrame;
                    if (keyFrame1 != null)
                        keyFrame1.Value = args.NewSize.Height - browserTopBar.Height;
                }
            }

            var sb2 = this.Resources["TopBarHiddenStoryboard"] as Storyboard;
            if (sb2 != null)
            {
                var animation2 = sb2.Children[0] as DoubleAnimationUsingKeyFrames;
                if (animation2 != null)
                {
                    var keyFrame2 = animation2.KeyFrames[0] as EasingDoubleKeyFrame;
                    if (keyFrame2 != null)
                        keyFrame2.Value = args.NewSize.Height - browserTopBar.Height;
                }
            }

            var sb3 = this.Resources["TopBarToTopbarHiddenStoryboard"] as Storyboard;
            if (sb3 != null)
            {
                var animation3 = sb3.Children[0] as DoubleAnimationUsingKeyFrames;
                if (animation3 != null)
                {
                    var keyFrame3 = animation3.KeyFrames[0] as EasingDoubleKeyFrame;
                    if (keyFrame3 != null)
                        keyFrame3.Value = args.NewSize.Height - browserTopBar.Height;
                }
            }
        }

        /// <summary>
        /// The MEF container scans the keyboard's assembly for the VirtualKeyboardView export and
        /// is disposed once the view has been taken out of it. The keyboard starts hidden inside
        /// KeyboardCanvas.
        /// </summary>
        private void InitializeKeyboard()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(VirtualKeyboardView).Assembly)))
            {
                VirtualKeyboard = container.GetExportedValue<VirtualKeyboardView>();
            }
            VirtualKeyboard.ViewModel.IsManupalable = true;
            VirtualKeyboard.IsManipulationEnabled = true;
            KeyboardCanvas.Children.Add(VirtualKeyboard);
            VirtualKeyboard.ViewModel.OnVirtualKeyboardEvent += ViewModelOnOnVirtualKeyboardEvent;
            VirtualKeyboard.Visibility = Visibility.Hidden;

            // Child order is relied on: index 0 is the rotation and index 1 is the translation
            // that the storyboard path, SetKeyboardPosition and HideKeyboard all address.
            var group = new TransformGroup();

            group.Children.Add(new RotateTransform());
            group.Children.Add(new TranslateTransform());

            VirtualKeyboard.RenderTransform = group;

            _showStoryboard = new Storyboard();
            // FillBehavior.Stop releases Y when the animation ends. The Completed handler then
            // writes the final value as a local value, so later direct writes such as
            // HideKeyboard's reset take effect instead of being masked by a held animation value.
            var translate = new DoubleAnimation
            {
                EasingFunction = EasingFunction,
                Duration = TranslateAnimationDuration,
                From = 0,
                To = -KeyboardTranslationRange,
                FillBehavior = FillBehavior.Stop
            };
            Storyboard.SetTarget(translate, VirtualKeyboard);
            Storyboard.SetTargetProperty(translate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));
            _showStoryboard.Children.Add(translate);


            _showStoryboard.Completed += (sender, args) =>
            {
                ((TranslateTransform)((TransformGroup)VirtualKeyboard.RenderTransform).Children[1]).Y = -KeyboardTranslationRange;
            };
        }

        /// <summary>
        /// Character keys yield their text. Clear and CommandBar send empty text, and Left or Right
        /// in the URL box send their key events and then empty text as well. Backspace or Delete
        /// and the editing keys send simulated key down/up pairs. Any special key not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void ViewModelOnOnVirtualKeyboardEvent(object sender, IVirtualKeyboardEvent virtualKeyboardEvent)
        {


            string text = string.Empty;
            if (!virtualKeyboardEvent.IsCommandKey) text = virtualKeyboardEvent.GetValue();
            else
            {
                switch (KeyHelper.GetSpecialKey(virtualKeyboardEvent))
                {
                    case ESpecialKey.Clear:
                    case ESpecialKey.CommandBar:
                        break;
                    case ESpecialKey.Enter:
                        if (IsUrlFocused)
                        {
                            // The KeyEventArgs constructor takes no routed event, so it is set on
                            // each instance. The browser's PresentationSource and a zero timestamp
                            // are used for every simulated key.
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Return){RoutedEvent = Keyboard.KeyDownEvent});
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Return){RoutedEvent = Keyboard.KeyUpEvent});
                        }
                        else
                        {
                            // The keyboard hides first, and the "\r" then reaches the page through
                            // the text input at the end, since the URL box is not focused.
                            text = "\r"; //ascii code of carriage return
                            HideKeyboard();
                        }
                        break;
                    case ESpecialKey.Shift:
                    case ESpecialKey.Numbers:
                        // The keyboard itself changes its layout for these.
                        return;
                    case ESpecialKey.Close:
                    case ESpecialKey.Escape:
                        HideKeyboard();
                        return;
                    case ESpecialKey.Delete:
                    case ESpecialKey.Backspace:
                        if (IsUrlFocused)
                        {
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Back){RoutedEvent = Keyboard.KeyDownEvent});
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Back){RoutedEvent = Keyboard.KeyUpEvent});
                            return;
                        }
                        // Outside the URL box, Backspace and Delete both reach the page as Back
                        // key events, not as text.
                        this.browser.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice,PresentationSource.FromVisual(browser), 0, Key.Back){RoutedEvent = Keyboard.KeyDownEvent});
                        this.browser.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Back){RoutedEvent = Keyboard.KeyUpEvent});
                        return;
                    case ESpecialKey.Left:
                        if (IsUrlFocused)
                        {
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Left){RoutedEvent = Keyboard.KeyDownEvent});
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Left){RoutedEvent = Keyboard.KeyUpEvent});
                        }
                        break;
                    case ESpecialKey.Right:
                        if (IsUrlFocused)
                        {
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Right){RoutedEvent = Keyboard.KeyDownEvent});
                            this.TextBox.RaiseEvent(new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, PresentationSource.FromVisual(browser), 0, Key.Right){RoutedEvent = Keyboard.KeyUpEvent});
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Any text left after the switch goes as a text-input event to the URL box while it is
            // focused, otherwise to the page.
            if (IsUrlFocused)
            {
                TextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, this.browser,text)){RoutedEvent = TextCompositionManager.TextInputEvent});
                return;
            }
            this.browser.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, this.browser, text)){RoutedEvent = TextCompositionManager.TextInputEvent});
        }

        /// <summary>
        /// Re-posts itself to the UI thread when needed. An editable node (an input field) shows
        /// the keyboard; any other node hides it.
        /// </summary>
        private void BrowserOnFocusedNodeChanged(object sender, bool isEditable)
        {
            if (!this.Dispatcher.CheckAccess())
            {
        
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                     (Action) (() => BrowserOnFocusedNodeChanged(sender, isEditable)
                                                         )
                        );
                return;
            }
           
            if (isEditable)
            {
                ShowKeyboard();
            }
            else
            {
                HideKeyboard();
            }
        }

        /// <summary>
        /// Starts the slide only when the keyboard is not already visible, so repeated focus on
        /// editable nodes does not replay it.
        /// </summary>
        private void ShowKeyboard()
        {
            if (VirtualKeyboard.Visibility != Visibility.Visible)
            {
                VirtualKeyboard.Visibility = Visibility.Visible;
                _showStoryboard.Begin();
            }
        }

        /// <summary>
        /// Resetting the translation to 0,0 puts the keyboard back at the parked spot from
        /// SetKeyboardPosition, so the next show slides in from 0 again.
        /// </summary>
        private void HideKeyboard()
        {
            this.VirtualKeyboard.Visibility = Visibility.Hidden;
            ((TranslateTransform)((TransformGroup)VirtualKeyboard.RenderTransform).Children[1]).X =
                ((TranslateTransform)((TransformGroup)VirtualKeyboard.RenderTransform).Children[1]).Y = 0;
        }

        /// <summary>
        /// Only the embedded browser is disposed; the Loaded handler calls this when the window
        /// closes.
        /// </summary>
        public void Dispose()
        {
            this.browser.Dispose();
        }

        /// <summary>
        /// Switches the canvas to the UrlEditable state, shows the keyboard, routes input to the
        /// URL box and puts the caret at the end. Focus is posted at Render priority so it is
        /// requested after the state change has been applied.
        /// </summary>
        protected void TextBlockTouchUp(object sender, TouchEventArgs e)
        {
            
            VisualStateManager.GoToElementState(canvas,"UrlEditable",true);
            ShowKeyboard();
            IsUrlFocused = true;
            TextBox.CaretIndex = TextBox.Text.Length;
            TextBox.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() => TextBox.Focus()));
        }

        /// <summary>
        /// Reverses TextBlockTouchUp; it runs on a page touch and whenever a load starts.
        /// </summary>
        protected void TextBoxLostFocus()
        {
            VisualStateManager.GoToElementState(canvas, "UrlNotEditable", true);
            IsUrlFocused = false;
            HideKeyboard();
        }

        /// <summary>
        /// Return navigates to whatever text the URL box holds; no check or completion of the URL
        /// is done here.
        /// </summary>
        public void TBOnKeyDownHandler(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Return)
            {
                GoToUrl(TextBox.Text);
            }
        }

        /// <summary>
        /// Highlights each link whose view model BelongTo the URL. When none match, the counter
        /// equals the count and every link is highlighted instead. Example: three buttons with no
        /// match give 3 == 3, so all three are highlighted; one match highlights only that one. An
        /// empty list gives 0 == 0, and the loop does nothing.
        /// </summary>
        private void UpdateLinksState(string currentUrl)
        {


            var linkNotHighlight = 0;
            foreach (var link in LinkButtons)
            {
            
                LinkButtonViewModel linkViewModel = (link.DataContext as LinkButtonViewModel);
                
                if (linkViewModel.BelongTo(currentUrl))
                {
                    VisualStateManager.GoToState(link, "Highlighted", false);
                }
                else
                {
                    VisualStateManager.GoToState(link, "NotHighlighted", false);
                    linkNotHighlight++;
                }
            }

            if (linkNotHighlight == LinkButtons.Count)
            {
                foreach (var link in LinkButtons)
                {
                    VisualStateManager.GoToState(link, "Highlighted", false);
                }
            }

           
        }

        /// <summary>
        /// The sender's Tag must hold the exact name of a public parameterless method of this
        /// class, such as GoHome, which is found by reflection and invoked.
        /// </summary>
        private void BarButtonOnClick(object sender, RoutedEventArgs e)
        {
            GetType().GetMethod((string)((FrameworkElement)sender).Tag).Invoke(this, null);
        }

        public void BrowserTouchDown(object sender, RoutedEventArgs args)
        {
            
            TextBoxLostFocus();
        }

       
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when this is called from a setter. Computed or
        /// collection properties pass their names explicitly.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UIElement_OnTouchDown(object sender, TouchEventArgs e)
        {
            TextBox.Text = "";
        }

        /// <summary>
        /// Restart navigates to StartUrl only while IsIdle is false and then sets it to true, so
        /// repeated calls do nothing until IsIdle is set back to false.
        /// </summary>
        public bool IsIdle;
        public void Restart()
        {
            if (IsIdle == false)
            {
                browser.NavigateTo(StartUrl);
                IsIdle = true;
            }
        }

       
    }
}
