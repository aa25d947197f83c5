// Replacement for the maker's Alsanor.Utils file helpers: deleting a file that may not be there.
using System.IO;

namespace Alsanor.Utils
{
    public static class FileUtils
    {
        public static void SafeDeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
