using System.Linq;

namespace Launcher.Core.Helpers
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
