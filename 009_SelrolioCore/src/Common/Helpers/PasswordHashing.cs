namespace Selrolio.Common.Helpers
{
    public static class PasswordHashing
    {
        /// <summary>
        /// Compares two secrets byte by byte, always over the whole length, so the time taken
        /// does not tell how many leading bytes matched.
        /// </summary>
        public static bool SequenceEquals(byte[] first, byte[] second)
        {
            if (first == null || second == null || first.Length != second.Length)
            {
                return false;
            }
            int difference = 0;
            for (int i = 0; i < first.Length; i++)
            {
                difference |= first[i] ^ second[i];
            }
            return difference == 0;
        }
    }
}
