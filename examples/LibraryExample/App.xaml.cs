using System.Windows;

namespace LibraryExample
{
    public partial class App : Application
    {
    }
}
