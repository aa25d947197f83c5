// The game's path helper for its tools and caches: joins path parts with the platform's separator.
using System.IO;

namespace Alsanor.Adv5.Tools
{
    public static class Paths
    {
        public static string Combine(params string[] parts)
        {
            return Path.Combine(parts);
        }
    }
}
