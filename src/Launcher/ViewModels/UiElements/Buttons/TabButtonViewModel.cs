/*
 * Tab button with no members beyond those of its base button class.
 */
using Norbezo.ViewModels;

namespace Launcher.ViewModels.UiElements.Buttons
{
    public class TabButtonViewModel : BaseButtonViewModel
    {

    }
}
