using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    /// <summary>
    /// Client settings from the config/client resource. Init must run first, because every property
    /// dereferences config.
    /// </summary>
    public class ClientConfigService
    {
        ClientConfig config;
        private int androidVersionCode;

        public ClientConfigService () {}

        public Version LocalVersion { get; private set; }
        public string AssetResolution { get { return config.AssetResolution; } }
        public int BuildNumber { get { return config.BuildNumber; } }
        public string FacebookId { get { return config.FacebookID; } }
        public string AssetBundleVersion { get { return config.AssetBundleVersion; } }

        public void Init ()
        {
            config = ParseClientConfig ();
            // Version throws on a null or malformed current_client_version, so Init fails instead
            // of leaving LocalVersion null.
            LocalVersion = new Version (config.ClientVersion);
        }

        public string GetClientAssetResolution ()
        {
            return AssetResolution;
        }

        ClientConfig ParseClientConfig ()
        {
            TextAsset configAsset = Resources.Load("config/client") as TextAsset;
            // If the resource is absent, the as-cast yields null and reading text throws.
            return JSON.Deserialize<ClientConfig> (configAsset.text);
        }

        /// <summary>
        /// Gets the android version code. This is more reliable than the build number, because in case of an emergency release or patch,
        /// the version code gets incremented by 1. The build number in client.json will then still be the same as in the previous release.
        /// Returns 0 if the Android version code can't be determined e.g. inside the editor or on iOS.
        /// </summary>
        /// <returns>The android version code.</returns>
        public int GetAndroidVersionCode()
        {
            // Zero also means "not read yet", so where the lookup fails it is retried on every
            // call.
            if (androidVersionCode == 0) {
                // Any failure of the Java bridge, such as outside an Android player, is swallowed
                // and leaves the value at 0.
                try {
                    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
                    string packageName = activity.Call<string>("getPackageName");
                    AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
                    androidVersionCode = packageInfo.Get<int>("versionCode");
                } catch (Exception) {
                }
            }
            return androidVersionCode;
        }

        /// <summary>
        /// Returns the client version string used on service side
        /// Sets the patch version always to 0 independent of the actual patch number.
        /// </summary>
        public string GetConfigVersion()
        {
            Version version = LocalVersion;
            version = new Version(version.Major, version.Minor, 0);
            return version.ToString();
        }
    }
}
