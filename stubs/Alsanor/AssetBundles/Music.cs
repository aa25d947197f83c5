// Replacement for the maker's Alsanor.AssetBundles constants: the names of the music tracks kept in bundles.
namespace Alsanor.AssetBundles
{
    public static class Music
    {
        public const string intro = "intro";
        public const string island = "island";
    }
}
