using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using NLog;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
    public class FileCache : IFileCache
    {
        private readonly string cacheDirectory;
        private readonly int cacheSize;
        private readonly MD5 md5;
        private readonly Log Log = Log.Logger<FileCache>();

        public FileCache(string cacheDirectory, int cacheSize = 200)
        {
            this.cacheDirectory = cacheDirectory;
            this.cacheSize = cacheSize;

            md5 = MD5.Create();

            Log.Debug("Init file cache at: {0}", cacheDirectory);
            Cleanup();
        }

        private void Cleanup()
        {
            if (!Directory.Exists(cacheDirectory))
                return;
            var oldFiles = Directory.GetFiles(cacheDirectory, "*", SearchOption.AllDirectories)
                .Select(f => new FileInfo(f)).OrderByDescending(f => f.LastAccessTimeUtc).Skip(cacheSize);
            foreach (var oldFile in oldFiles)
            {
                try
                {
                    oldFile.Delete();
                }
                catch (Exception)
                {
                    Log.Debug("Could not delete file from Cache");
                }
            }
        }

        public bool Cache(string file, string contents)
        {
            var path = Path.Combine(cacheDirectory, file);
            var info = new FileInfo(path);
            if (info.Directory != null && !info.Directory.Exists)
            {
                info.Directory.Create();
            }

            File.WriteAllText(info.FullName, contents);
            return File.Exists(info.FullName);
        }

        public OptionalResult<string> Read(string file, string md5Hash = "")
        {
            var path = Path.Combine(cacheDirectory, file);
            if (File.Exists(path))
            {
                var content = File.ReadAllText(path);
                return md5Hash.IsNullOrEmpty() ? content : Validate(content, md5Hash);
            }

            return OptionalResult<string>.None;
        }

        private OptionalResult<string> Validate(string content, string md5Hash)
        {
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(content));

            var sBuilder = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                sBuilder.Append(hash[i].ToString("x2"));
            }

            var hashString = sBuilder.ToString();

            if (hashString == md5Hash)
                return OptionalResult.Create(content);
            return OptionalResult<string>.None;
        }
    }

    public class NullFileCache : IFileCache
    {
        public bool Cache(string file, string contents)
        {
            return false;
        }

        public OptionalResult<string> Read(string file, string md5Hash = "")
        {
            return OptionalResult<string>.None;
        }
    }
}
