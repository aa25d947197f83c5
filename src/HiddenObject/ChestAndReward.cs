/*
 * Pairs a chest's config with the reward controller that belongs to it, kept together in one
 * object.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject { 
	public class ChestAndReward {
		public SceneChestConfig.ChestConfig Chest;
		public RewardController Reward;

		public ChestAndReward(SceneChestConfig.ChestConfig chest, RewardController reward) {
			Chest = chest;
			Reward = reward;
		}
	}

}
