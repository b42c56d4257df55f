// Stand-in for Prism 6 (Prism.Wpf, Prism.Modularity): the interface of a module class (the
// bootstrapper stand-in composes modules but initializes none; their Initialize is empty).
namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
