namespace Launcher.Models
{
    /// <summary>
    /// A screen that a Container can show as its current region.
    /// </summary>
    public interface IRegion
    {
    }
}
