using System;
using System.Globalization;

namespace Norbezo.Localization
{
    public class LocaleChangedEventArgs : EventArgs
    {
        public LocaleChangedEventArgs(CultureInfo oldLocale, CultureInfo newLocale)
        {
            OldLocale = oldLocale;
            NewLocale = newLocale;
        }

        public CultureInfo OldLocale { get; private set; }

        public CultureInfo NewLocale { get; private set; }
    }
}
