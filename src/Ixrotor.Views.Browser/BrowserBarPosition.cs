/*
 * Four positions for the browser bar: top or bottom, each shown or hidden.
 */
namespace Ixrotor.Views.Browser
{
    public enum BrowserBarPosition
    {
        Top,
        Bottom,
        TopHidden,
        BottomHidden
    }
}
