/*
 * Bootstrap step that initialises the language and saves its ISO code into the settings state. It
 * then loads the game, photobook and landmark locale assets from the locale bundle and adds them
 * to LocalisationService. On CI with the development localisation preference set, a second pass
 * loads development variants from dev-prefixed paths and adds them after the regular ones. The
 * localeDownloads dictionary and the three path fields are shared state: GetLocalesToDownload
 * resets them on each pass, DownloadAndExtractLocale fills in results by path, and the
 * continuation reads them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Start
{
  public class DownloadLatestLocalesCommand : ICommandAsync
  {
    /// <summary>
    /// Keyed by asset path. Each entry starts as OptionalResult.None and is replaced only when its
    /// download succeeds.
    /// </summary>
    Dictionary<string, OptionalResult<JSONNode>> localeDownloads;
    string gameLocalesPath, photobookLocalesPath, landmarkLocalesPath;

    readonly Log Log = Log.Logger<DownloadLatestLocalesCommand>();

    [Inject]
    public AssetBundleService AssetBundleService { private get; set; }

    [Inject]
    public LocalisationService LocalisationService { private get; set; }

    [Inject]
    public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

    [Inject]
    public SettingsStateService SettingsStateService { private get; set; }

    [Inject]
    public IGameStateService GameStateService { private get; set; }

    public IEnumerator Execute()
    {
      ErrorAnalyticsService.AddBreadcrumb("download locales");
      LocalisationService.InitLanguage();
      GameStateService.Save(() => SettingsStateService.SetUserLanguageIsoCode(LocalisationService.CurrentLanguage.ToIsoCode()));
      // connected to the development mode settings layer toggle that loads locale stubs
      return ExecuteLocaleDownloads().ContinueWith(() =>
        IsUsingDevelopmentLocalisation() ? ExecuteLocaleDownloads(true) : Coroutines.Coroutines.Empty());
    }

    private IEnumerator ExecuteLocaleDownloads(bool isDevelopmentLoca = false)
    {
      Log.Info("begin locale downloads" + (isDevelopmentLoca ? " using development loca" : string.Empty));

      // Rebuilding the dictionary here makes the development pass overwrite the first pass's paths
      // and results.
      localeDownloads = GetLocalesToDownload(isDevelopmentLoca);

      // wait for all
      return Coroutines.Coroutines.StartAllAndAwait(
        localeDownloads,
        kvp => DownloadAndExtractLocale(kvp.Key, isDevelopmentLoca)
      ).ContinueWith(() =>
        {
          // Game locales are read with Value, the other two with ValueOrDefault. An entry whose
          // download failed is still None at this point, because the Catch below only logs.
          LocalisationService.AddGameLocales(localeDownloads[gameLocalesPath].Value);
          LocalisationService.AddGameLocales(localeDownloads[photobookLocalesPath].ValueOrDefault);
          LocalisationService.AddGameLocales(localeDownloads[landmarkLocalesPath].ValueOrDefault);
        }
      );
    }

    private Dictionary<string, OptionalResult<JSONNode>> GetLocalesToDownload( bool isDevelopmentLoca )
    {
      gameLocalesPath = GetGameLocalesPath(isDevelopmentLoca);
      // The photobook path ignores the dev flag, so both passes request the same photobook asset.
      photobookLocalesPath = GetPhotobookLocalesPath();
      landmarkLocalesPath = GetLandmarkLocalesPath(isDevelopmentLoca);

      return new Dictionary<string, OptionalResult<JSONNode>>
      {
        {gameLocalesPath, OptionalResult.None},
        {photobookLocalesPath, OptionalResult.None},
        {landmarkLocalesPath, OptionalResult.None}
      };
    }

    private string GetGameLocalesPath( bool isDevelopmentLoca )
    {
      return Path.Combine(AssetBundleConstants.BundleRoot, GetLocaleBundleAssetPath(AssetBundleConstants.GameLocalesAssetName, isDevelopmentLoca));
    }

    private string GetPhotobookLocalesPath()
    {
      // Built with literal slashes rather than Path.Combine; for a bundle locale de it reads
      // BundleRoot/locales/de/ followed by the photobook asset name.
      var assetName = AssetBundleConstants.BundleRoot + "/locales/" + LocalisationService.CurrentBundleLocale + "/";
      return assetName + AssetBundleConstants.PhotobookLocalesAssetName;
    }

    private string GetLandmarkLocalesPath(bool isDevelopmentLoca)
    {
      return Path.Combine(AssetBundleConstants.BundleRoot, GetLocaleBundleAssetPath(AssetBundleConstants.LandmarksLocalesAssetName, isDevelopmentLoca));
    }

    private IEnumerator DownloadAndExtractLocale(string localePath, bool isDevelopmentLoca)
    {
      var bundlePath = GetBundlePath(isDevelopmentLoca);
      // The loaded JSON is stored in localeDownloads under localePath as a side effect, and that
      // stored entry is what the continuation in ExecuteLocaleDownloads reads.
      return AssetBundleService.LoadLocalisation(bundlePath, localePath)
        .ContinueWith(json => { 
                      var result = OptionalResult.Create(json);
                      localeDownloads[localePath] = result;
                      return result;
                    })
        .Catch(e => Log.Warn("unable to load and extract bundle {0}", localePath));
    }

    private string GetBundlePath(bool isDevelopmentLoca)
    {
      var bundleName = isDevelopmentLoca ? AssetBundleConstants.GameLocalesBundleName + AssetBundleConstants.LocalisationDevBundleModifier : AssetBundleConstants.GameLocalesBundleName;
      var formatBundlePath = string.Format("locale/{0}", bundleName);
      // string.Format runs twice. The first puts the bundle name after locale/, and the second
      // replaces any {0} in that name with the current bundle locale. A name of the form name_{0}
      // becomes locale/name_de for locale de.
      var bundlePath = string.Format(formatBundlePath, LocalisationService.CurrentBundleLocale);
      if (isDevelopmentLoca)
      {
        bundlePath = PrependDevPath(bundlePath);
      }

      return bundlePath;
    }

    private string GetLocaleBundleAssetPath(string assetName, bool isDevelopmentLoca)
    {
      var assetPath = Path.Combine("locales", LocalisationService.CurrentBundleLocale);
      assetPath = Path.Combine(assetPath, assetName);
      if (isDevelopmentLoca)
      {
        assetPath = PrependDevPath(assetPath);
      }

      return assetPath;
    }

    private bool IsUsingDevelopmentLocalisation()
    {
      // Both conditions must hold: the environment must be CI and the LocalisationDev preference
      // must be true.
      return AppEnvironment.GetCurrent() == AppEnvironment.CI && PlayerPrefsUtil.GetBool(PlayerPrefsConstants.LocalisationDev);
    }

    private string PrependDevPath(string path)
    {
      // The dev identifier becomes the first path segment, e.g.
      // LocalisationDevIdentifier/locales/de/asset before BundleRoot is prepended.
      return Path.Combine(AssetBundleConstants.LocalisationDevIdentifier, path);
    }
  }
}
