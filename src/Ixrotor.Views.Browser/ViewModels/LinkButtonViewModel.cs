using System;
using System.Windows.Input;
using Prism.Commands;

namespace Ixrotor.ViewModels
{
    /// <summary>
    /// A link of the browser bar: a label and the URL that a touch opens.
    /// </summary>
    public class LinkButtonViewModel
    {
        public LinkButtonViewModel(string label, string url)
        {
            Label = label;
            Url = url;
            TouchCommand = new DelegateCommand(() => OnTouchProcess?.Invoke(Url));
        }

        public string Label { get; }

        public string Url { get; }

        public ICommand TouchCommand { get; }

        /// <summary>What a touch does with the link's URL (the browser navigates to it).</summary>
        public Action<string> OnTouchProcess { get; set; }

        /// <summary>
        /// A page belongs to the link when it is on the link's site (with or without "www.") at the
        /// link's path or under it.
        /// </summary>
        public bool BelongTo(string url)
        {
            Uri page, link;
            if (!Uri.TryCreate(url, UriKind.Absolute, out page) || !Uri.TryCreate(Url, UriKind.Absolute, out link)) return false;
            return Site(page) == Site(link) && page.AbsolutePath.StartsWith(link.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        private static string Site(Uri uri)
        {
            return uri.Host.StartsWith("www.") ? uri.Host.Substring(4) : uri.Host;
        }
    }
}
