/*
 * Two visibility states: Visible or Collapsed.
 */
namespace Launcher.Models
{
    public enum EVisibility
    {
        Visible,
        Collapsed
    }
}
