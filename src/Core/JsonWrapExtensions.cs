// The game's helper for reading a top-level JSON array with JsonUtility: wraps it as the 'items' of a
// DeserialisedList<T>.
namespace Alsanor.Adv5.Core
{
    public static class JsonWrapExtensions
    {
        public static string Wrap(this string jsonArray)
        {
            return "{\"items\":" + jsonArray + "}";
        }
    }
}
