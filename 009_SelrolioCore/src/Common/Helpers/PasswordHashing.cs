using System.Linq;

namespace Selrolio.Common.Helpers
{
    public static class PasswordHashing
    {
        /// <summary>
        /// True when both secrets hold the same bytes.
        /// </summary>
        public static bool SequenceEquals(byte[] first, byte[] second)
        {
            return first.SequenceEqual(second);
        }
    }
}
