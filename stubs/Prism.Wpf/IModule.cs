// Stand-in for Prism 6 (Prism.Wpf, Prism.Modularity): a module the host initializes once loaded.
namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
