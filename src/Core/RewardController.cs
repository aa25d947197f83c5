/*
 * Defines the base of every reward type. Subclasses call the protected Init to store the shared
 * config, id, amount and optional sprite library. They then implement sprite loading, the title
 * and subtitle texts, and Claim, which applies the reward to game state.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Core
{
    public abstract class RewardController
    {
        /// <summary>
        /// Left null by subclasses that load sprites elsewhere, such as the character-card and
        /// iso-item rewards.
        /// </summary>
        protected SpriteLibraryController spriteLibraryController;

        public abstract IEnumerator<Sprite> GetSprite(DownloadMonitor monitor = null);

        public abstract string GetTitleText();

        public abstract string GetSubtitleText();

        public abstract void Claim();

        public string Id { get; private set; }
        public int Amount { get; private set; }
        public RewardConfig Config { get; private set; }


        protected RewardController()
        {
        }

        protected void Init(RewardConfig config, string id, int amount, SpriteLibraryController spriteLibraryController)
        {
            Config = config;
            Id = id;
            Amount = amount;
            this.spriteLibraryController = spriteLibraryController;
        }
    }
}
