/*
 * Compares the installed client version against a minimum version and a store version, both read
 * from server JSON for the current platform. It also checks emoji support from the Android API
 * level. Init needs the injected services set and must run before NeedsUpdate or CanUpdate.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class VersionService
    {
        Version minVersion;
        Version storeVersion;

        [Inject]
        public ClientConfigService ClientConfigService { private get; set; }
        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public VersionService () {}

        public void Init (JSONNode json)
        {
            ErrorAnalyticsService.AddBreadcrumb("init version service");
            minVersion = ParseMinVersion (json);
            storeVersion = ParseStoreVersion (json);
        }

        public bool NeedsUpdate ()
        {
            // True when the installed version is below the minimum, e.g. 1.4.2 against 1.5.0.
            return ClientConfigService.LocalVersion < minVersion;
        }

        public bool CanUpdate ()
        {
            // True when the store offers a newer version than the one installed.
            return ClientConfigService.LocalVersion < storeVersion;
        }

        public bool HasEmojiSupport()
        {
            if (Application.platform == RuntimePlatform.Android) {
                // Non-Android platforms are treated as supporting emoji.
                return GetAndroidApiLevel() >= NotificationConstants.AndroidApiLevelSupportingEmoji;
            }
            return true;
        }

        Version ParseMinVersion (JSONNode json)
        {
            // Reads client, then the platform name, then min_version; a malformed version string
            // makes the Version constructor throw.
            return new Version (json.Unwrap () ["client"] [Alsanor.Services.AssetBundleManager.Platform.GetPlatformName ()] ["min_version"].AsString ());
        }

        Version ParseStoreVersion (JSONNode json)
        {
            return new Version (json.Unwrap () ["client"] [Alsanor.Services.AssetBundleManager.Platform.GetPlatformName ()] ["store_version"].AsString ());
        }

        private int androidApiLevel;
        private int GetAndroidApiLevel()
        {
            // Zero marks the level as not yet known; a failed lookup leaves it at 0, so the next
            // call tries again.
            if (androidApiLevel == 0) {
                try {
                    AndroidJavaClass unityPlayer = new AndroidJavaClass("android.os.Build$VERSION");
                    androidApiLevel = unityPlayer.GetStatic<int>("SDK_INT");
                } catch (Exception) {
                }
            }
            return androidApiLevel;
        }
    }
}
