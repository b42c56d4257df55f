/*
 * Main window created by MEF with the region manager and container injected; it sizes itself to
 * the primary screen at the top-left corner and binds to itself. Once loaded it disables touch
 * through a native DLL and shows MainScreen in the MainScene region; closing it exits the process.
 */
using System.Windows;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Selrolio.Common.Helpers;
using Prism.Regions;
using Shell = Selrolio.Shell;
using System.Windows.Interop;
using System.ComponentModel.Composition;

namespace Selrolio
{
	[Export]
	public partial class Shell
	{
		[DllImport("DisableTouch.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern bool SetTouchDisableProperty(System.IntPtr hWnd);

		private const int ForceScreenNumber = 1;
		private readonly Prism.Regions.IRegionManager _regionManager;
		private readonly System.ComponentModel.Composition.Hosting.CompositionContainer _container;
		public int WindowWidth { get; set; }
		public int WindowHeight { get; set; }

		[ImportingConstructor]

		public Shell(IRegionManager regionManager, CompositionContainer container)
		{
			InitializeComponent();
			MouseTouchDevice.RegisterEvents(this);
			DataContext = this;
			Loaded += Shell_Loaded;
			TouchUp += Shell_TouchUp;
			_regionManager = regionManager;
			_container = container;
			ManageMultiScreens();
		}

		private void Shell_TouchUp(object sender, TouchEventArgs e)
		{
			// Marks every touch release on the window as handled, so handlers that skip handled
			// events ignore it.
			e.Handled = true;
		}

		private void Shell_Loaded(object sender, RoutedEventArgs e)
		{
			// The native window handle is only available once the window is loaded, so this cannot
			// run in the constructor.
			SetTouchDisableProperty(new WindowInteropHelper(this).Handle);
			_regionManager.RegisterViewWithRegion("MainScene", typeof(Selrolio.Core.MainScreen));
		}

		private void ManageMultiScreens()
		{
			WindowWidth = (int)System.Windows.SystemParameters.PrimaryScreenWidth;
			WindowHeight = (int)System.Windows.SystemParameters.PrimaryScreenHeight;
			this.Left = 0;
			this.Top = 0;
		}

		private void Shell_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Ends the process at once with exit code 0, including any remaining foreground
			// threads.
			System.Environment.Exit(0);
		}
	}
}
