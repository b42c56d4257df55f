// Stand-in for Awesomium 1.7 (Awesomium.Core), the browser engine: sessions and views that keep
// their address and data folder, and render nothing.
using System;
using System.IO;

namespace Awesomium.Core
{
    public class WebConfig
    {
        public string PluginsPath { get; set; }
    }

    public class WebPreferences
    {
        public static WebPreferences Default => new WebPreferences();
    }

    public class WebSession : IDisposable
    {
        public string DataPath { get; internal set; }

        public void Dispose() { }
    }

    public class WebView : IDisposable
    {
        public Uri Source { get; set; }

        public void Dispose() { }
    }

    public static class WebCore
    {
        public static void Initialize(WebConfig config) { }

        public static WebSession CreateWebSession(string dataPath, WebPreferences preferences)
        {
            Directory.CreateDirectory(dataPath);
            return new WebSession { DataPath = dataPath };
        }

        public static WebView CreateWebView(int width, int height, WebSession session)
            => new WebView();
    }

    public static class Utilities
    {
        // An address typed without a scheme is taken as a web address.
        public static Uri ToUri(string url)
            => Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : new Uri("http://" + url);
    }
}
