// Stand-in for Prism 6 (Prism.Wpf, Prism.Regions): named regions in XAML (a ContentControl with
// RegionManager.RegionName) that receive the views registered for their name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly Dictionary<string, DependencyObject> Hosts = new Dictionary<string, DependencyObject>();
        private static readonly List<RegionManager> Managers = new List<RegionManager>();

        private readonly Dictionary<string, List<Type>> _views = new Dictionary<string, List<Type>>();

        private readonly Func<Type, object> _viewFactory;

        /// <param name="viewFactory">Makes a view of a registered type (the bootstrapper's container).</param>
        public RegionManager(Func<Type, object> viewFactory)
        {
            _viewFactory = viewFactory;
            Managers.Add(this);
        }

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var name = (string)e.NewValue;
            // A later element with the same region name silently replaces the earlier one in this
            // map, which every manager shares; Prism's region manager throws when a region name is
            // already registered.
            Hosts[name] = d;
            foreach (var manager in Managers)
            {
                manager.Fill(name);
            }
        }

        public void RegisterView(string regionName, Type viewType)
        {
            if (!_views.TryGetValue(regionName, out var types))
            {
                _views[regionName] = types = new List<Type>();
            }
            types.Add(viewType);
            Fill(regionName);
        }

        // A ContentControl region shows the last view registered for it.
        private void Fill(string regionName)
        {
            if (Hosts.TryGetValue(regionName, out var host) && _views.TryGetValue(regionName, out var types) && types.Any())
            {
                host.SetValue(ContentControl.ContentProperty, _viewFactory(types.Last()));
            }
        }
    }

    public static class RegionManagerExtensions
    {
        /// <summary>
        /// The cast fails for any other IRegionManager implementation, whereas Prism's method works
        /// through the interface.
        /// </summary>
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Type viewType)
        {
            ((RegionManager)regionManager).RegisterView(regionName, viewType);
            return regionManager;
        }
    }
}
