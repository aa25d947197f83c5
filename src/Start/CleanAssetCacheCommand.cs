/*
 * Caps Unity's default asset cache at 150 MB on every run. When the CleanAssetCache PlayerPrefs
 * flag is 1, it resets the flag and clears the cache.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Start
{
  public class CleanAssetCacheCommand : ICommand
  {
    [Inject]
    public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

    public void Execute()
    {
      ErrorAnalyticsService.AddBreadcrumb("clean asset cache");
      // Set cache max size to 150 mb
      var cache = Caching.defaultCache;
      // 150 × 1024 × 1024 = 157,286,400 bytes.
      cache.maximumAvailableStorageSpace = 150 * 1024 * 1024;

      if(PlayerPrefs.GetInt(PlayerPrefsConstants.CleanAssetCache) == 1)
      {
        // The flag is reset and saved before clearing, so a clear that returns false is not tried
        // again on the next start.
        PlayerPrefs.SetInt(PlayerPrefsConstants.CleanAssetCache, 0);
        PlayerPrefs.Save();
        bool cleared = Caching.ClearCache();
        Debug.LogWarningFormat("cleaning cache: {0}", cleared);
      }
    }
  }
}
