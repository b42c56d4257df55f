/*
 * Lets touch-only controls respond to a mouse. RegisterEvents hooks a root element's preview mouse
 * events. A press creates, activates and reports down one simulated touch device, moves report
 * moves, and release reports up and deactivates it. The device is held in one static field shared
 * by every registered root, so only one simulated touch exists at a time. Events that carry a
 * stylus device were promoted from real touch and are skipped.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Selrolio.Common.Helpers
{
    /// <summary>
    /// Turns the mouse into a touch device, so the touch-only controls also work with a mouse.
    /// Mouse events that Windows promoted from a real touch are left alone.
    /// </summary>
    public class MouseTouchDevice : TouchDevice
    {
        private static MouseTouchDevice _device;

        private Point _position;

        private MouseTouchDevice(int id) : base(id)
        {
        }

        public static void RegisterEvents(FrameworkElement root)
        {
            root.PreviewMouseDown += MouseDown;
            root.PreviewMouseMove += MouseMove;
            root.PreviewMouseUp += MouseUp;
        }

        private static void MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            // A press while a touch is still active, such as a second button, ends the old touch
            // first, so simulated touches never overlap.
            if (_device != null)
            {
                _device.End();
            }
            // The id is the mouse device's hash, so each simulated touch from that mouse gets the
            // same id.
            _device = new MouseTouchDevice(e.MouseDevice.GetHashCode());
            _device.SetActiveSource(e.MouseDevice.ActiveSource);
            // GetPosition(null) is relative to the window's root, and GetTouchPoint converts from
            // there.
            _device._position = e.GetPosition(null);
            _device.Activate();
            _device.ReportDown();
        }

        private static void MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null || _device == null)
            {
                return;
            }
            _device._position = e.GetPosition(null);
            _device.ReportMove();
        }

        private static void MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null || _device == null)
            {
                return;
            }
            _device._position = e.GetPosition(null);
            _device.End();
            _device = null;
        }

        private void End()
        {
            ReportUp();
            Deactivate();
        }

        public override TouchPoint GetTouchPoint(IInputElement relativeTo)
        {
            Point point = _position;
            // Without a visual or a root visual, the root-relative point is returned unchanged.
            if (relativeTo is Visual visual && ActiveSource?.RootVisual != null)
            {
                point = ActiveSource.RootVisual.TransformToDescendant(visual).Transform(_position);
            }
            return new TouchPoint(this, point, new Rect(point, new Size(1, 1)), TouchAction.Move);
        }

        public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        {
            return new TouchPointCollection();
        }
    }
}
