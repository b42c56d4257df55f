namespace Selrolio.Core.ViewModels.Menu
{
    using System;
    using System.ComponentModel.Composition;

    using Awesomium.Core;

    using Selrolio.Data.Navigation.Base;
    using Selrolio.Data.Navigation.Contracts;
    using Selrolio.Data.Navigation.Models;

    using NLog;

    /// <summary>
    /// External web app view model.
    /// </summary>
    [Export(typeof(IMenuPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("Name", "ExternalWebApp")]
    public class ExternalWebAppViewModel : MenuPage
    {
        /// <summary>
        /// The backing field of <see cref="Session"/>.
        /// </summary>
        private WebSession _session;

        /// <summary>
        /// The backing field of <see cref="Url"/>.
        /// </summary>
        private string _url;

        /// <summary>
        /// The backing field of <see cref="Page"/>.
        /// </summary>
        private Route _route;

        /// <summary>
        /// The handler for the browser initialization.
        /// </summary>
        public EventHandler BrowserInitialized;

        /// <summary>
        /// The backing field of <see cref="WebView"/>.
        /// </summary>
        private WebView _webView;

        /// <summary>
        /// Gets or sets a value indicating whether to use temporary cookies.
        /// </summary>
        public bool TempCookies { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="WebSession"/> tu use.
        /// </summary>
        public WebSession Session
        {
            get
            {
                return _session;
            }

            set
            {
                SetProperty(ref _session, value);
            }
        }

        /// <summary>
        /// Gets or sets the URL to use.
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }

            set
            {
                SetProperty(ref _url, value);
            }
        }

        /// <summary>
        /// Gets or sets the page.
        /// </summary>
        public override Route Page
        {
            get
            {
                return _route;
            }

            set
            {
                _route = value;

                foreach (var key in this.Page.Parameters.Keys)
                {
                    Console.WriteLine("'''''''''''''");
                    Console.WriteLine(key);

                    string val;
                    this.Page.Parameters.TryGetValue(key, out val);

                    Console.WriteLine(this.Page.Parameters[key]);
                    Console.WriteLine("'''''''''''''");
                }

                // When the route has no "url" parameter, a fixed default address is loaded
                // instead.
                this.Url = this.Page.GetParameterValue("url") ?? "http://www.google.fr";
                // Without a "tempCookies" parameter the value is false; any other value goes
                // through Convert.ToBoolean, which throws on text other than "true" or "false" in
                // any casing.
                this.TempCookies = this.Page.GetParameterValue("tempCookies") != null && Convert.ToBoolean(this.Page.GetParameterValue("tempCookies"));
            }
        }

        /// <summary>
        /// Gets or sets the web view.
        /// </summary>
        public WebView WebView
        {
            get
            {
                return _webView;
            }

            set
            {
                SetProperty(ref _webView, value);
            }
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public override void Init()
        {
            // The session folder name is keyed by Position, so each kiosk position keeps its own
            // cookie store, and temporary and persistent stores never share a path.
            var path = this.TempCookies
                           ? string.Format("temp-{0}", this.Position)
                           : string.Format("data-{0}", this.Position);

            this.Session = WebCore.CreateWebSession(path, WebPreferences.Default);
            // The view is created with zero size; the hosting control is expected to size it.
            this.WebView = WebCore.CreateWebView(0, 0, this.Session);
            // The URL is set after the session exists, since the view must be bound to that
            // session before it loads anything.
            this.WebView.Source = Utilities.ToUri(this.Url);

            LogManager.GetCurrentClassLogger().Info(string.Format("Launching a web module : {0}", this.Url));
        }

        /// <summary>
        /// Called when user navigate away from the page.
        /// </summary>
        public override void OnNavigateAway()
        {
            // The view is disposed before the session it was created from.
            this.WebView.Dispose();
            this.Session.Dispose();
        }
    }
}
