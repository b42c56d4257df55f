/*
 * Templated control that scrolls an AnimatedScrollViewer from vertical touch drags on a "Touch"
 * rectangle in its template. It also lets callers scroll, reset to the top and hit-test a screen
 * point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Norbezo.Extensions;
using Norbezo.UiElements.Controls;

namespace Bellabex.Modules.Dysplay.ProductSheet
{
	public class InformationView : Control
	{
		#region ViewModel

		public InformationViewModel ViewModel
		{
			get { return this.DataContext as InformationViewModel; }
			set { this.DataContext = value; }
		}
		#endregion ViewModel

		static InformationView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(InformationView), new FrameworkPropertyMetadata(typeof(InformationView)));
		}

		#region Fields

		/// <summary>
		/// Null until the template is applied, and stays null if the template has no part of that
		/// name.
		/// </summary>
		private AnimatedScrollViewer asvBrowser;

		#endregion Fields

		#region Overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			var rectangle = Template.FindName("Touch", this) as System.Windows.Shapes.Rectangle;
			if (rectangle != null)
				rectangle.ManipulationDelta += Grid_OnManipulationDelta;
			asvBrowser = Template.FindName("asvBrowser", this) as AnimatedScrollViewer;
		}

		#endregion Overrides

		#region Methods

		public void HandleScroll(double deltaY)
		{
			// Subtracting the delta moves the content with the finger.
			asvBrowser.MyVerticalOffset -= deltaY;
		}

		public bool ScreenPointInBrowser(Point screenPoint)
		{
			return asvBrowser.ScreenPointInControl(screenPoint);
		}

		public void ResetScroll()
		{
			asvBrowser.MyVerticalOffset = 0;
		}

		#endregion Methods

		#region Manipulation Handling

		private void Grid_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			// Only deltas where vertical movement is at least the horizontal one scroll and are
			// marked handled; the rest keep routing.
			if (System.Math.Abs(e.DeltaManipulation.Translation.Y) >= System.Math.Abs(e.DeltaManipulation.Translation.X))
			{
				// Vertical manipulation only
				HandleScroll(e.DeltaManipulation.Translation.Y);
				e.Handled = true;
			}
		}

		#endregion Manipulation Handling
	}
}
