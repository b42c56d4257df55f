using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Selrolio.Tests
{
    /// <summary>
    /// Mono has no WPF, so the views are read as XML: the resources the code finds by key (a
    /// missing one throws when the main screen is composed or a button is templated) and the
    /// theme style of each touch button of Selrolio.Core.
    /// </summary>
    public class ViewResourceTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XDocument Load(string path)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src")))
                dir = dir.Parent;
            return XDocument.Load(Path.Combine(dir.FullName, path));
        }

        private static string[] Keys(XDocument doc) =>
            doc.Descendants().Select(e => (string)e.Attribute(X + "Key")).Where(k => k != null).ToArray();

        [Fact]
        public void ResourcesLookedUpByKeyAndButtonStylesAreDefined()
        {
            var theme = Load("src/Selrolio.Core/Themes/Generic.xaml");
            var themeKeys = Keys(theme);
            foreach (var id in new[] { "ExitIcon", "ResetIcon", "InfoLicenceIcon", "CartIcon", "GameIcon", "AboutIcon", "GameMultiIcon", "ExpressyonIcon", "MainColor", "BackgroundTab" })
                Assert.Contains(themeKeys, k => k.EndsWith("core:MainScreen}, ResourceId=" + id + "}"));
            Assert.Contains(Keys(Load("src/Selrolio/App.xaml")), k => k.EndsWith("domain:Settings}, ResourceId=MenuIcon}"));

            var styled = theme.Descendants().Where(e => e.Name.LocalName == "Style").Select(e => (string)e.Attribute("TargetType")).ToArray();
            foreach (var button in new[] { "b:ProductSelectorButton", "b:QuickActionButton", "b:ServerAlertBtn", "b:TabButton", "b:UserZoneButton", "b:ValidationButton", "u:FinalValidationButton" })
                Assert.Contains("{x:Type " + button + "}", styled);
            Assert.Contains(theme.Descendants(), e => (string)e.Attribute(X + "Name") == "TickContainer" && e.Name.LocalName == "ContentControl");

            // The tick storyboard is found from the button up through MainScreen's resources.
            Assert.Contains("AnimateTick", Keys(Load("src/Selrolio.Core/Views/Templates.xaml")));
        }
    }
}
