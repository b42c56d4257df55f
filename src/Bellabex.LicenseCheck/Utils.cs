using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Bellabex.LicenseCheck
{
    /// <summary>
    /// Encryption of stored values, and the launcher's licence key kept encrypted on disk with its
    /// limits (file from the setting LauncherV2KeyFile, else %ProgramData%\Bellabex\LauncherV2\licence.key).
    /// </summary>
    public static class Utils
    {
        private const string KeyFileSetting = "LauncherV2KeyFile";
        private const string KeyPassword = "LauncherV2";

        private static string KeyFile => ConfigurationManager.AppSettings[KeyFileSetting]
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Bellabex", "LauncherV2", "licence.key");

        /// <summary>
        /// AES with a key derived from the password; the random IV (also the salt) leads the result.
        /// </summary>
        public static string Encrypt(string value, string password)
        {
            using (var aes = Aes.Create())
            {
                aes.GenerateIV();
                aes.Key = new Rfc2898DeriveBytes(password, aes.IV).GetBytes(32);
                var data = Encoding.UTF8.GetBytes(value);
                using (var encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray());
                }
            }
        }

        public static string DecryptString(string value, string password)
        {
            var data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.IV = data.Take(16).ToArray();
                aes.Key = new Rfc2898DeriveBytes(password, aes.IV).GetBytes(32);
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }

        public static bool SaveAndEncryptLauncherV2Key(string key, int programLimit, int categoryLimit)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(KeyFile)));
                File.WriteAllText(KeyFile, Encrypt(key + "\n" + programLimit + "\n" + categoryLimit, KeyPassword));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The stored key, or an empty string when none can be read.
        /// </summary>
        public static string DecryptAndGetLauncherV2Key()
        {
            try
            {
                return File.Exists(KeyFile) ? DecryptString(File.ReadAllText(KeyFile), KeyPassword).Split('\n')[0] : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Deletes the stored key; true when no key is left on disk.
        /// </summary>
        public static bool CheckAndDeleteLauncherV2Key()
        {
            try
            {
                if (File.Exists(KeyFile))
                {
                    File.Delete(KeyFile);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
