/*
 * A scene root exposing one prefab per tooltip kind, the container that holds active tooltips, and
 * a spawn pool.
 */
using PathologicalGames;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
	public class IslandTooltipsRoot : SceneRoot<IslandTooltipsRoot, IslandTooltipsController>
	{
		public CoinTooltipView CoinTooltipPrefab;

		public RegionTooltipView RegionTooltipPrefab;

		public LandmarkTooltipView LandmarkTooltipPrefab;

		public TimerTooltipView TimerTooltipPrefab;

		public UpgradeAvailableTooltipView UpgradeAvailableTooltipPrefab;

		public FloatingTooltipView FloatingTooltipPrefab;

		public VisitFriendsBoatTooltipView VisitFriendsBoatTooltipPrefab;

		public AlsanorNetworkTooltipView AlsanorNetworkTooltipViewPrefab;

		public Transform TooltipsContainer;

		/// <summary>
		/// Tooltips leaving the active set are reparented under this pool's transform, which takes
		/// them out of the container.
		/// </summary>
		public SpawnPool Pool;
	}
}
