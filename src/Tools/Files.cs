/*
 * Writes text to a file after creating any missing parent directories, so absent folders do not
 * stop the write.
 */
using System.IO;

namespace Alsanor.Adv5.Tools
{
    public static class Files
    {
        public static void WriteAllText(string path, string contents)
        {
            var fileInfo = new FileInfo(path);
            fileInfo.Directory.Create();            
            File.WriteAllText(path, contents);
        }
    }
}
