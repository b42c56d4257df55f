using System;
using System.Windows.Input;

namespace Norbezo.Extensions
{
    public static class ManipulationExtensions
    {
        /// <summary>
        /// Largest travel, in device-independent units along each axis, still taken as a tap.
        /// </summary>
        public static double TapTolerance = 10;

        /// <summary>
        /// True when the finger hardly moved: a tap rather than a drag.
        /// </summary>
        public static bool IsTap(this ManipulationDelta delta)
        {
            return Math.Abs(delta.Translation.X) <= TapTolerance && Math.Abs(delta.Translation.Y) <= TapTolerance;
        }
    }
}
