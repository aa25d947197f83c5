/*
 * Turns a bundle manifest, either read from a file path or given as an already parsed JSON node,
 * into two lookup tables. Each top-level entry's value is a string holding JSON that fills a
 * JSONBundleInfo. Bundles maps the entry's base name to that info, and Urls maps the info's name
 * to its URL.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Alsanor.Foundation.Json;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Services {
  public class JSONAssetBundleLookup {
    private readonly NLog.Log Log = NLog.Log.Logger<JSONAssetBundleLookup>();

    public readonly Dictionary<string, JSONBundleInfo> Bundles = new Dictionary<string, JSONBundleInfo>();
    public readonly Dictionary<string, string> Urls = new Dictionary<string, string>();
    
    public JSONAssetBundleLookup(string manifestPath)
      : this(JSON.Deserialize(File.ReadAllText(manifestPath))) {
    }

    public JSONAssetBundleLookup(JSONNode manifest) {
      ParseManifest(manifest);
    }

    private void ParseManifest(JSONNode manifest) {
      Log.Debug("manifest: {0}", manifest);
      foreach (var pair in manifest.AsDictionary()) {
        var value = pair.Value;

        // The key is cut at its first dot with an empty variant, so "ui/menu.hd" and "ui/menu"
        // land on the same key "ui/menu", and the later entry overwrites the earlier.
        var assetBundleName = new AssetBundleName(BaseName(pair.Key), string.Empty);

        var bundleInfo = new JSONBundleInfo(assetBundleName.BaseName, assetBundleName.Variant);
        // The value must itself be a JSON string whose fields fill the bundle info created above.
        JsonConvert.PopulateObject(value.AsString(), bundleInfo);

        Bundles[assetBundleName.BaseName] = bundleInfo;
        // Urls is keyed by the populated info's Name, not by the manifest key.
        Urls[bundleInfo.Name] = bundleInfo.Url;
      }
    }

    private string BaseName(string bundleName) {
      var index = bundleName.IndexOf('.');
      return index < 0 ? bundleName : bundleName.Substring(0, index);
    }
  }
}
