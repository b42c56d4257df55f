/*
 * Carries the culture that ResourceManagerService.LocaleChanged has just made current.
 */
using System;
using System.Globalization;

namespace Norbezo.Localization
{
    public class LocaleChangedEventArgs : EventArgs
    {
        public LocaleChangedEventArgs(CultureInfo newLocale)
        {
            NewLocale = newLocale;
        }

        public CultureInfo NewLocale { get; private set; }
    }
}
