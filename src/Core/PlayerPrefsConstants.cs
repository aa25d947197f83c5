/*
 * Key strings for stored preferences, grouped by dot-separated prefixes: asset cache, volumes,
 * session state, dev overrides and the localisation ISO code.
 */
namespace Alsanor.Adv5.Core
{
    public static class PlayerPrefsConstants
    {
        public static readonly string CleanAssetCache = "clean.asset.cache";

        public static readonly string MusicVolume = "volume.music";
        public static readonly string SfxVolume = "volume.sfx";

        public static readonly string SessionMarker = "session.marker";

        public static readonly string LastUnhandledCrash = "session.lastcrash";

        public static readonly string LocalisationDev = "dev.localisation";
        public static readonly string LocalisationHoDev = "dev.localisation.ho";
        public static readonly string AdUnitIdDev = "dev.adunitid";
        public static readonly string AdUnitIdEnergyDiscountDev = "dev.adunitid.energy";
        public static readonly string AdUnitIdLandmarkDev = "dev.adunitid.landmark";
        public static readonly string RequestCallbackDisabledDev = "dev.videoads.requestcallback";
        public static readonly string ShowCallbackDisabledDev = "dev.videoads.showcallback";

        /// <summary>
        /// Editing any string here changes the key, so a value saved under the old string is no
        /// longer read through this constant. This key has a longer reverse-domain prefix than the
        /// others.
        /// </summary>
        public static readonly string LocalisationIsoCode = "com.alsanor.junesjourney.localisation.isocode";
    }
}
