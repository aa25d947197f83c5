// Replacement for the maker's SBS config service (Alsanor.Services.ConfigServiceV2): serves the config documents
// shipped with the game, each named document being <shipped data>/config/<name>.json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Network;
using UnityEngine.StandIn;

namespace Alsanor.Services.ConfigServiceV2
{
    public interface ISbsConfigStorage
    {
    }

    public interface ISbsConfigValidation
    {
    }

    public interface ISbsConfigMergeStrategy
    {
    }

    public interface ISbsConfigService
    {
        IEnumerator Init();

        JSONNode GetConfig(string name);
    }

    public class SbsConfigService : ISbsConfigService
    {
        public readonly string GameId;
        public readonly string Version;
        private readonly Dictionary<string, JSONNode> configs = new Dictionary<string, JSONNode>();

        public SbsConfigService(ISbsNetworking networking, string gameId, string facebookId, string version, string publicKey,
            ISbsConfigStorage storage = null, ISbsConfigValidation validation = null, ISbsConfigMergeStrategy mergeStrategy = null)
        {
            GameId = gameId;
            Version = version;
        }

        private static string Folder
        {
            get { return Path.Combine(Folders.Shipped, "config"); }
        }

        // Completes on a later frame; fails when the game ships no config documents.
        public IEnumerator Init()
        {
            yield return null;
            if (!Directory.Exists(Folder)) throw new DirectoryNotFoundException("no config documents in " + Folder);
        }

        // An unknown name fails as the service does for a config it does not have.
        public JSONNode GetConfig(string name)
        {
            if (!configs.TryGetValue(name, out var config))
            {
                var file = Path.Combine(Folder, name + ".json");
                if (!File.Exists(file)) throw new KeyNotFoundException("unknown config: " + name);
                configs[name] = config = JSON.Deserialize(File.ReadAllText(file));
            }
            return config;
        }
    }
}
