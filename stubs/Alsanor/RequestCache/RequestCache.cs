// Replacement for the maker's Alsanor.CoreServices.Utilities.RequestCache: a cache of request answers over a
// storage strategy; the in-memory strategy is a plain dictionary of the process.
using System.Collections.Generic;

namespace Alsanor.CoreServices.Utilities.RequestCache
{
    public class InMemoryStorageStrategy : Dictionary<string, string>
    {
    }

    public class RequestCache
    {
        public readonly InMemoryStorageStrategy Storage;

        public RequestCache(InMemoryStorageStrategy storage)
        {
            Storage = storage;
        }
    }
}
