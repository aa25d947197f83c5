namespace Alsanor.Adv5.EnergyFullScreenReward {
	using Adv5.Core;
	using UnityEngine;

	/// <summary>
	/// Scene references for the reward animation and the point where the doobers spawn.
	/// </summary>
	public class EnergyFullScreenRewardRoot : SceneRoot<EnergyFullScreenRewardRoot, EnergyFullScreenRewardController> {
		public Animator EnergyRefillAnimator;

		public Transform DoobersSpawningAnchor;
	}
}
