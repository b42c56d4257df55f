using System.Linq;

namespace Norbezo.Extensions
{
    public static class PasswordHashing
    {
        /// <summary>
        /// True when both passwords have the same bytes.
        /// </summary>
        public static bool SequenceEquals(byte[] first, byte[] second)
        {
            return first != null && second != null && first.SequenceEqual(second);
        }
    }
}
