/*
 * Two visual states of the launcher: Line or Grid.
 */
namespace Launcher.Models
{
    public enum EVisualState
    {
        Line,
        Grid
    }
}
