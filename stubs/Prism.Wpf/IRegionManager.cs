// Stand-in for Prism 6 (Prism.Wpf, Prism.Regions): the region manager a module receives. The keyboard
// modules only keep the reference, so no member is stood in yet.
namespace Prism.Regions
{
    public interface IRegionManager
    {
    }
}
