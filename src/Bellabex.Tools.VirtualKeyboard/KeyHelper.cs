using System;

// Written once for both keyboards: Norbezo.VirtualKeyboard compiles this file with NORBEZO_VIRTUALKEYBOARD.
#if NORBEZO_VIRTUALKEYBOARD
using Norbezo.VirtualKeyboard.Event;

namespace Norbezo.VirtualKeyboard
#else
using Bellabex.Tools.VirtualKeyboard.Event;

namespace Bellabex.Tools.VirtualKeyboard
#endif
{
    public static class KeyHelper
    {
        /// <summary>
        /// The special key of a command key, whose value is the name of its ESpecialKey.
        /// </summary>
        public static ESpecialKey GetSpecialKey(IVirtualKeyboardEvent virtualKeyboardEvent)
        {
            return (ESpecialKey)Enum.Parse(typeof(ESpecialKey), virtualKeyboardEvent.GetValue());
        }
    }
}
