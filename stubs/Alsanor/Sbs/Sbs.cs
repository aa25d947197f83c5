// Replacement for the maker's SBS backend client: the static class Alsanor.Services.SBS with its Authentication,
// Networking and KeyValueStore. The backend it talks to is the in-process stand-in SbsServer.
using System;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Network.Unity;
using Alsanor.Services.KeyValueStore;

namespace Alsanor.Services
{
    public static class SBS
    {
        public static string GameId { get; private set; }
        public static string ConfigVersion { get; private set; }

        public static readonly SbsAuthentication Authentication = new SbsAuthentication();
        public static readonly SbsKeyValueStore KeyValueStore = new SbsKeyValueStore();
        public static ISbsNetworking Networking { get; private set; } = new SbsNetworkingUnityWebRequest(null);
        private static bool initialized;

        public static void Init(string gameId, bool secure, string configVersion)
        {
            GameId = gameId;
            ConfigVersion = configVersion;
            Networking = new SbsNetworkingUnityWebRequest(gameId);
            initialized = true;
        }

        internal static void EnsureInitialized()
        {
            if (!initialized) throw new InvalidOperationException("SBS.Init was not called");
        }
    }
}
