/*
 * Supplies a reward that does nothing: no sprite, fixed texts, and a Claim with no effect. It
 * never calls Init, so Id, Amount and Config keep their defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public class NullRewardController : RewardController
    {
        public override IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null)
        {
            // Callers must cope with a null enumerator here, where the other controllers return
            // one.
            return null;
        }

        public override string GetTitleText()
        {
            return "<Null>";
        }

        public override string GetSubtitleText()
        {
            return "0";
        }

        public override void Claim()
        {
        }
    }
}
