// Written once for both keyboards: Norbezo.VirtualKeyboard compiles this file with NORBEZO_VIRTUALKEYBOARD.
#if NORBEZO_VIRTUALKEYBOARD
using Norbezo.VirtualKeyboard.Event;

namespace Norbezo.VirtualKeyboard.ViewModel
#else
using Bellabex.Tools.VirtualKeyboard.Event;

namespace Bellabex.Tools.VirtualKeyboard.ViewModel
#endif
{
    /// <summary>
    /// A command key: its value is the name of its ESpecialKey (see KeyHelper.GetSpecialKey).
    /// </summary>
    public class SpecialKeyViewModel : BaseKeyViewModel
    {
        private readonly ESpecialKey _key;

        public SpecialKeyViewModel(ESpecialKey key)
        {
            _key = key;
        }

        public override bool IsCommandKey
        {
            get { return true; }
        }

        public override string GetValue()
        {
            return _key.ToString();
        }
    }
}
