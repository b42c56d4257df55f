// Stand-in for the Xilium.CefGlue.WPF browser element as the Ixrotor browser uses it (stock
// navigation plus focused-node, title, favicon, zoom and current-URL notices). There is no CEF and
// no renderer: it keeps the navigation history and loading state, and shows the current URL as text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Xilium.CefGlue.WPF
{
    public class LoadingStateChangeEventArgs : EventArgs
    {
        public LoadingStateChangeEventArgs(bool isLoading, bool canGoBack, bool canGoForward)
        {
            IsLoading = isLoading;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
        }

        public bool IsLoading { get; }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
    }

    public class WpfCefBrowser : ContentControl, IDisposable, INotifyPropertyChanged
    {
        private readonly List<string> _history = new List<string>();
        private int _index = -1;
        private string _startUrl;
        private double _zoomLevel = 1;

        public event EventHandler<LoadingStateChangeEventArgs> LoadingStateChange;
        // Raised by a renderer when an editable node of the page gets or loses focus; never here.
        public event EventHandler<bool> FocusedNodeChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The page loaded first; set before any page, it is loaded at once.</summary>
        public string StartUrl
        {
            get { return _startUrl; }
            set
            {
                _startUrl = value;
                if (_index < 0 && !string.IsNullOrEmpty(value)) NavigateTo(value);
            }
        }

        public string currentUrl => _index < 0 ? null : _history[_index];

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set { _zoomLevel = value; OnPropertyChanged(nameof(ZoomLevel)); }
        }

        /// <summary>Read from the page by a renderer; none here.</summary>
        public string HtmlTitle { get; private set; }

        public string FavIconUrl { get; private set; }

        public void NavigateTo(string url)
        {
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            Load(_history.Count - 1);
        }

        public bool CanGoBack() => _index > 0;

        public void GoBack() => Load(_index - 1);

        public bool CanGoForward() => _index < _history.Count - 1;

        public void GoForward() => Load(_index + 1);

        public void Refresh() => Load(_index);

        public void Dispose()
        {
            _history.Clear();
            _index = -1;
        }

        private void Load(int index)
        {
            _index = index;
            LoadingStateChange?.Invoke(this, new LoadingStateChangeEventArgs(true, CanGoBack(), CanGoForward()));
            Content = currentUrl;
            OnPropertyChanged(nameof(currentUrl));
            LoadingStateChange?.Invoke(this, new LoadingStateChangeEventArgs(false, CanGoBack(), CanGoForward()));
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
