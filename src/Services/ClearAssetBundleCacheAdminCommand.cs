/*
 * Only sets a PlayerPrefs flag requesting that the asset bundle cache be cleared, and saves it at
 * once; the cache itself is not touched here.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class ClearAssetBundleCacheAdminCommand : AdminToolCommand
    {
        public ClearAssetBundleCacheAdminCommand()
        {
        }

        protected override void DoExecute()
        {
            Log.Debug("initiate clearing the asset bundle cache");
            
            PlayerPrefs.SetInt(PlayerPrefsConstants.CleanAssetCache, 1);
            PlayerPrefs.Save();
        }
    }
}
