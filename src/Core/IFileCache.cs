// A cache of downloaded text files (FileCache on disk, NullFileCache keeps nothing); Read checks an optional md5.
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
    public interface IFileCache
    {
        bool Cache(string file, string contents);
        OptionalResult<string> Read(string file, string md5Hash = "");
    }
}
