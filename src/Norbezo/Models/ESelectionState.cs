/*
 * Selection look of an item. LauncherView sets only Normal or Selected.
 */
namespace Norbezo.Models
{
    public enum ESelectionState
    {
        Normal,
        Selected,
        Disselected
    }
}
