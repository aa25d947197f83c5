/*
 * Holds the construction prefab lists that the construction controller deactivates on Init and
 * picks from by size or landmark category.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using System.Collections.Generic;

namespace Alsanor.Adv5.Island
{
	public class IslandConstructionRoot : SceneRoot<IslandConstructionRoot, IslandConstructionController> 
	{
		public List<GameObject> InitialConstructionPrefabs;
		public List<GameObject> UpgradeConstructionPrefabs;
		public List<GameObject> LandmarkConstructionPrefabs;
	}
}
