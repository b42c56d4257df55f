using System;
using Norbezo.Models;

namespace Norbezo.Extensions
{
    public static class LanguageExtensions
    {
        /// <summary>
        /// The language named by the text (a member name of ELanguage, any case).
        /// </summary>
        public static ELanguage GetLanguage(this string value)
        {
            return (ELanguage)Enum.Parse(typeof(ELanguage), value.Trim(), true);
        }
    }
}
