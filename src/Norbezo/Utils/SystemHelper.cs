/*
 * Windows helpers for a WPF application: enforcing a single instance, switching taskbar auto-hide
 * through the shell's app-bar messages, restarting explorer, turning off touch gestures, and
 * reading a MAC address. Most of the work goes through P/Invoke into user32, shell32 and a native
 * DisableTouch library, and several of these calls act on raw window handles.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;


namespace Norbezo.Utils
{
    public static class SystemHelper
    {
        //verification si le processus de l'application ne tourne pas déjà
        public static void IsAppAlreadyRunning()
        {
            // Under a debugger the check is skipped, so several instances can run at once.
            if (!Debugger.IsAttached)
            {
                var currentProcess = Process.GetCurrentProcess();
                // Matches processes by name and excludes the current process id. The first other
                // match has its main window brought to the front, and then this application shuts
                // down.
                var otherInstance =
                    Process.GetProcessesByName(currentProcess.ProcessName)
                        .ToList()
                        .FirstOrDefault(p => p.Id != currentProcess.Id);
                if (otherInstance != null)
                {
                    SetForegroundWindow(otherInstance.MainWindowHandle);
                    Application.Current.Shutdown();
                }
            }
        }

        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);



        //Taskbar
        public enum AppBarMessages
        {
            New = 0x00000000,
            Remove = 0x00000001,
            QueryPos = 0x00000002,
            SetPos = 0x00000003,
            GetState = 0x00000004,
            GetTaskBarPos = 0x00000005,
            Activate = 0x00000006,
            GetAutoHideBar = 0x00000007,
            SetAutoHideBar = 0x00000008,
            WindowPosChanged = 0x00000009,
            SetState = 0x0000000a,
        }

        public enum AppBarStates
        {
            AutoHide = 0x00000001,
            AlwaysOnTop = 0x00000002,
        }


        /// <summary>
        /// Field order and types must match the native structure that SHAppBarMessage reads, and
        /// cbSize must hold its marshalled size.
        /// </summary>
        public struct Appbardata
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public RECT rc;
            public int lParam;
        }

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("shell32.dll")]
        public static extern UInt32 SHAppBarMessage(UInt32 dwMessage, ref Appbardata pData);

        [DllImport("user32.dll")]
        static extern int FindWindow(string className, string windowText);

        /// <summary>
        /// Finds the taskbar window by its class name and sends the set-state message with the
        /// auto-hide state.
        /// </summary>
        public static void SetTaskbar_AutoHide()
        {
            var appbarData = new Appbardata
            {
                cbSize = (UInt32)Marshal.SizeOf(typeof(Appbardata)),
                hWnd = (IntPtr)FindWindow("Shell_TrayWnd", null),
                lParam = (int)AppBarStates.AutoHide
            };
            SHAppBarMessage((UInt32)AppBarMessages.SetState, ref appbarData);
        }

        /// <summary>
        /// Sends the same set-state message with only the always-on-top state, which leaves
        /// auto-hide off.
        /// </summary>
        public static void SetTaskbar_Show()
        {
            var appbarData = new Appbardata
            {
                cbSize = (UInt32)Marshal.SizeOf(typeof(Appbardata)),
                hWnd = (IntPtr)FindWindow("Shell_TrayWnd", null),
                lParam = (int)AppBarStates.AlwaysOnTop
            };
            SHAppBarMessage((UInt32)AppBarMessages.SetState, ref appbarData);
        }



        //Clean Démarrage
        public static void CleanSecureShell()
        {
            // Explorer is started from the Windows folder only when no explorer process is
            // running.
            if (Process.GetProcessesByName("explorer").Length == 0)
            { //redemarrage de l'explorer si erreur
                Process.Start(Path.Combine(Environment.GetEnvironmentVariable("windir"), "explorer.exe"));
            }
        }


        //minimiser les gestes pour l'écran tactile
        public static void RemoveWindowsGesture(Window currentWindow)
        {
            Stylus.SetIsTapFeedbackEnabled(currentWindow, false);
            Stylus.SetIsPressAndHoldEnabled(currentWindow, false);
            Stylus.SetIsTouchFeedbackEnabled(currentWindow, false);
            // WindowInteropHelper returns a zero handle if the window has not yet been shown, so
            // this call expects a window that already exists on screen.
            SetTouchDisableProperty(new WindowInteropHelper(currentWindow).Handle);
        }

        [DllImport("DisableTouch.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetTouchDisableProperty(IntPtr hWnd);

        public static PhysicalAddress GetMacAddress()
        {
            // Returns the address of whichever adapter is enumerated first, or null when there are
            // no adapters at all.
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .Select(adapter => adapter.GetPhysicalAddress())
                .FirstOrDefault();

        }
    }
}
