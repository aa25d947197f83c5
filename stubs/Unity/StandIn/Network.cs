// Stand-in for the network of the Unity player: there is none here. A request goes to the in-process stand-ins
// that registered for its address (backend, CDN); any other fails as a network error would.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public class NetworkResponse
    {
        public long Status;
        public byte[] Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
    }

    public static class Network
    {
        // The device has no connection (a test's switch, as flight mode would be): no request reaches anything.
        public static bool Offline;

        // A handler answers the requests it knows, and returns null for the others.
        private static readonly List<Func<string, string, byte[], NetworkResponse>> Handlers =
            new List<Func<string, string, byte[], NetworkResponse>>();

        public static void Register(Func<string, string, byte[], NetworkResponse> handler)
        {
            Handlers.Add(handler);
        }

        // Returns null when nothing answers: the caller reports a network error.
        public static NetworkResponse Send(string url, string method, byte[] body)
        {
            // A malformed address (e.g. empty) reaches no host.
            if (Offline || !Uri.TryCreate(url, UriKind.Absolute, out _)) return null;
            foreach (var handler in Handlers)
            {
                var response = handler(url, method, body);
                if (response != null) return response;
            }
            return null;
        }
    }
}
