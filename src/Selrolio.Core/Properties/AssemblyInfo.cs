using System.Windows;

// The buttons' styles and the icons and colours keyed by ComponentResourceKey are in
// Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
