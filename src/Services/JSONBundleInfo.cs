/*
 * Holds one asset bundle's manifest entry. Json.NET fills Url, crc, hash and size from the short
 * keys u, c, h and s. The bundle's base name and variant are excluded from JSON and set through
 * the constructor. Bundle-loading code reads these values through IBundleInfo's read-only
 * properties.
 */
namespace Alsanor.Adv5.Services
{
    using Newtonsoft.Json;
    using UnityEngine;
    using Alsanor.Services.AssetBundleManager;
    using Alsanor.Services.Core;

    public class JSONBundleInfo : IBundleInfo
    {
        [JsonProperty("u")]
        public string Url;

        [JsonProperty("c")]
        private uint crc;

        [JsonProperty("h")]
        private string hash = string.Empty;

        [JsonProperty("s")]
        private uint size;

        [JsonIgnore]
        private string baseName;

        [JsonIgnore]
        private string variant;

        public JSONBundleInfo(string baseName, string variant)
        {
            this.baseName = baseName;
            this.variant = variant;
        }

        [JsonIgnore]
        public string NominalURL
        {
            get
            {
                // With base name "ui" and variant "hd", NominalURL is "ui.hd". A null variant
                // gives the base name alone.
                return variant == null ? baseName : baseName + "." + variant;
            }
        }

        [JsonIgnore]
        public string Name
        {
            get
            {
                return baseName;
            }
        }

        [JsonIgnore]
        public string Hash
        {
            get
            {
                return hash;
            }
        }

        [JsonIgnore]
        public Hash128 Hash128
        {
            get
            {
                // Parses the stored hash string again on every read instead of keeping a Hash128.
                return Hash128.Parse(hash);
            }
        }

        [JsonIgnore]
        public uint CRC
        {
            get
            {
                return crc;
            }
        }

        [JsonIgnore]
        public uint Size
        {
            get
            {
                return size;
            }
        }

        [JsonIgnore]
        public string Variant
        {
            get
            {
                return variant;
            }
        }

        [JsonIgnore]
        public bool LazyUpdateAllowed
        {
            get
            {
                // Fixed to false for every entry, whatever the JSON holds.
                return false;
            }
        }
    }
}
