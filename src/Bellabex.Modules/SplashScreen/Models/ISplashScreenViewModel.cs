using System;

namespace Bellabex.Modules.SplashScreen.Models
{
    /// <summary>
    /// What a program's splash screen does: start its checks, then ask for the launch.
    /// </summary>
    public interface ISplashScreenViewModel
    {
        event EventHandler LaunchRequested;

        void Initialize();

        void OnLaunchCompleted();
    }
}
