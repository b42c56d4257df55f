/*
 * Loads each module's built assembly to check that its resources include themes/generic.baml, then
 * parses that module's Generic.xaml source from the repository. Theme does both lookups and
 * returns the parsed XAML. AssertStyle finds the one Style for a target type and checks named
 * elements inside it. The test then checks by name the icon keys, the parts and the visual states
 * of several controls.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Library.Tests
{
    /// <summary>
    /// Mono has no WPF, so the look-less controls' themes are read as XML: the icons the view
    /// models find by key (FindResource throws without them) and the parts and states the controls
    /// look up by name (without them zoom, scrolling, video and touch states do nothing); and each
    /// theme must be compiled as themes/generic.baml, where WPF looks for it.
    /// </summary>
    public class ThemeTests
    {
        /// <summary>
        /// This is the XAML language namespace, needed to read the x:Key and x:Name attributes.
        /// </summary>
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XDocument Theme(string assembly, string folder)
        {
            // The .g.resources stream holds the assembly's compiled XAML, and its key list must
            // contain the lower-case theme path.
            var resources = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly + ".dll")).GetManifestResourceStream(assembly + ".g.resources");
            using (var reader = new ResourceReader(resources))
                Assert.Contains("themes/generic.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output until it reaches the folder holding stubs, which is
            // the root that the folder argument is relative to.
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
                root = root.Parent;
            return XDocument.Load(Path.Combine(root.FullName, folder, "Themes", "Generic.xaml"));
        }

        private static void AssertStyle(XDocument theme, string type, params string[] parts)
        {
            // Single fails the test when no Style or more than one targets the type. TargetType is
            // compared as the literal markup text, prefix included.
            var template = theme.Descendants().Single(e => e.Name.LocalName == "Style" && (string)e.Attribute("TargetType") == "{x:Type " + type + "}");
            foreach (var part in parts)
            {
                // Each part is "Name Element": "gdPhoto Grid" means an element named gdPhoto whose
                // local name is Grid, and both must match on one descendant of the style.
                var nameAndType = part.Split(' ');
                Assert.Contains(template.Descendants(), e => (string)e.Attribute(X + "Name") == nameAndType[0] && e.Name.LocalName == nameAndType[1]);
            }
        }

        [Fact]
        public void ControlsFindTheirIconsPartsAndStates()
        {
            var dysplay = Theme("Bellabex.Modules.Dysplay", "src/Bellabex.Modules/Dysplay");
            var keys = dysplay.Descendants().Select(e => (string)e.Attribute(X + "Key")).ToArray();
            Assert.Contains("{ComponentResourceKey TypeInTargetAssembly={x:Type ps:GalleryView}, ResourceId=GalleryMenuIcon}", keys);
            Assert.Contains("{ComponentResourceKey TypeInTargetAssembly={x:Type ps:GalleryView}, ResourceId=PdfMenuIcon}", keys);
            AssertStyle(dysplay, "ps:GalleryView", "gdPhoto Grid", "lbPhotos ItemsControl", "lbMini ListBox", "zoomButton Button", "btnPrevious Border", "btnNext Border");
            // The element named lbPhotos must contain a LoopPanel somewhere below it, and the next
            // check looks for a MediaPlayer the same way.
            Assert.Contains(dysplay.Descendants(), e => (string)e.Attribute(X + "Name") == "lbPhotos" && e.Descendants().Any(p => p.Name.LocalName == "LoopPanel"));
            Assert.Contains(dysplay.Descendants(), e => (string)e.Attribute(X + "Name") == "lbPhotos" && e.Descendants().Any(p => p.Name.LocalName == "MediaPlayer"));
            AssertStyle(dysplay, "vp:MediaPlayer", "Media MediaElement");
            AssertStyle(dysplay, "ps:InformationView", "Touch Rectangle", "asvBrowser AnimatedScrollViewer");
            // With no parts given, this only checks that exactly one style targets PdfGalleryView.
            AssertStyle(dysplay, "ps:PdfGalleryView");

            AssertStyle(Theme("Bellabex.Modules.SplashScreen", "src/Bellabex.Modules/SplashScreen"), "views:LabelButton",
                "Border Border", "TouchState VisualStateGroup", "Default VisualState", "Over VisualState", "Press VisualState");
            AssertStyle(Theme("Bellabex.Modules.Weather", "src/Bellabex.Modules/Weather"), "btn:RefreshBtn");
            AssertStyle(Theme("Norbezo.VirtualKeyboard", "src/Norbezo.VirtualKeyboard"), "view:KbTextBlock");
        }
    }
}
