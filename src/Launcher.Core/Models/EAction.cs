/*
 * Four actions: reboot, shut down, close an application, open the settings.
 */
namespace Launcher.Models
{
    public enum EAction
    {
        Reboot,
        Shutdown,
        CloseApp,
        OpenSetting
    }
}
