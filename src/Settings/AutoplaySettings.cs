/*
 * Per-star score estimates, indexed by a scene's current star count.
 */
using UnityEngine;

namespace Alsanor.Adv5.Settings {
  public class AutoplaySettings : MonoBehaviour {
	public int[] ScoreEstimatesPerStar = { 262400, 340800, 436800, 478400, 539200, 539200 };
  }
}
