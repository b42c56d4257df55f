/*
 * Extension helpers that test strings and secure strings for null or empty, and convert a plain
 * string into a secure string and a secure string into UTF-8 bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Norbezo.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty(this SecureString value)
        {
            return value == null || value.Length == 0;
        }

        public static SecureString ToSecureString(this string value)
        {
            var secure = new SecureString();
            // A null value throws here, and an empty string gives an empty secure string.
            foreach (var c in value)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        /// <summary>
        /// The characters of a secure string as UTF-8 bytes.
        /// </summary>
        public static byte[] ToByteArray(this SecureString value)
        {
            // The characters are copied to unmanaged memory as UTF-16, and the finally block
            // zeroes and frees that copy even if the conversion throws.
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                // Length bounds the read, and the byte count can exceed it: "é" is one character
                // but two UTF-8 bytes.
                return Encoding.UTF8.GetBytes(Marshal.PtrToStringUni(pointer, value.Length));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
