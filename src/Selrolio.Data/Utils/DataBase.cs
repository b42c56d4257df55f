/*
 * Keeps one shared static path and opens a SelrolioContext on it on demand; set the path first,
 * since CurrentDataBase returns null while it is null or empty.
 */
using System.IO;
using System.Linq;
using Selrolio.Data.Configuration.Context;

namespace Selrolio.Data.Utils
{
    public class DataBase
    {
        private static string _lastPath;

        public static string LastPath
        {
            get { return _lastPath; }
        }

        public static SelrolioContext CurrentDataBase
        {
            // Builds a new context on every read, so two reads give two separate instances.
            get { return GetDataBaseFromPath(_lastPath); }
        }

        private static SelrolioContext GetDataBaseFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            _lastPath = path;
            return new SelrolioContext(path);
        }

        public static void SetPath(string path)
        {
            _lastPath = path;
        }

        public static void SetPathFromKey(string path, string key)
        {
            // Takes the first .sdf file in path\key; when none is found the path becomes null, so
            // CurrentDataBase then returns null.
            _lastPath = Directory.GetFiles(path + "\\" + key).FirstOrDefault(x => Path.GetExtension(x) == ".sdf");
        }
    }
}
