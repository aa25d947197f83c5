/*
 * Scatters obstacle items inside a newly opened region. A random 2x2 safe space is chosen first
 * inside the region. Then, for each obstacle the region config asks for, large ones before small
 * ones, the first obstacle config of that size is created at a random free cell. That cell must
 * fit the item on the GridMap and not overlap the safe space. An obstacle with no such cell is
 * skipped with a warning, so fewer than the configured amount may appear. Each placed item gets a
 * view, is added to the state service and is placed on the grid.
 */
using System.Linq;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class AddObstaclesCommand : ICommand
	{
		private const int SafeSpaceSize = 2;
		/// <summary>
		/// Sentinel returned by GetObstaclePosition when no cell fits.
		/// </summary>
		private static IntVector InvalidPosition = new IntVector(-1, -1);

		private readonly Log Log = Log.Logger<AddObstaclesCommand>();
		private readonly IsoItemState region;
		private IntVector safeSpaceOrigin;

		[Inject]
		public IsoItemStateService IsoItemStateService { get; set; }

		[Inject]
		public IsoItemConfigService IsoItemConfigService { get; set; }

		[Inject]
		public IsoItemViewFactory IsoItemViewFactory { get; set; }

		[Inject]
		public GridMap GridMap { get; set; }

		[Inject]
		public RegionConfigService RegionConfigService { get; set; }

		private enum ObstacleSize
		{
			/// <summary>
			/// Values double as the config Size the obstacle config is matched against.
			/// </summary>
			Small = 1,
			Large = 2,
		}

		public AddObstaclesCommand(IsoItemState region)
		{
			this.region = region;
		}

		public void Execute()
		{
			// The safe space must be picked before any obstacle search, since CanPlace excludes
			// cells overlapping it.
			this.safeSpaceOrigin = GetRandomSafeSpace();

			var regionConfig = this.RegionConfigService.ConfigAt(region.Origin);

			if (regionConfig.Obstacles != null)
			{
				// Large obstacles go first, so they search the region while it holds the fewest
				// items.
				CreateAndAddObstaclesOfSize(regionConfig.Obstacles.LargeAmount, ObstacleSize.Large);
				CreateAndAddObstaclesOfSize(regionConfig.Obstacles.SmallAmount, ObstacleSize.Small);
			}
		}

		private void CreateAndAddObstaclesOfSize(int amount, ObstacleSize size)
		{
			for (int i = 0; i < amount; i++)
			{
				var config = GetRandomIsoItemConfig((int) size);
				var position = GetObstaclePosition(config.Size);

				if (position == InvalidPosition)
				{
					Log.Warn("Could not find valid position for obstacle " + config.Id);
					continue;
				}

				var item = IsoItemStateHelper.CreateIsoItemFromConfig(config, position, IsoItemConfigService);
				this.IsoItemViewFactory.Create(item);
				IsoItemStateService.Add(item);
				GridMap.Place(item);
			}
		}

		private IsoItemConfig GetRandomIsoItemConfig(int isoItemSize)
		{
			return IsoItemConfigService
				.GetConfigsByCategory(IsoItemCategory.Obstacle)
				.First(item => item.Size == isoItemSize);
		}

		private IntVector GetObstaclePosition(int obstacleSize)
		{
			var availablePositions = GetAvailableValidPositionsForItemSize(obstacleSize);

			if (availablePositions.Count == 0)
			{
				return InvalidPosition;
			}

			// Unity's int Random.Range excludes the upper bound, so every listed index can be
			// chosen.
			var randomIndex = UnityEngine.Random.Range(0, availablePositions.Count);

			return availablePositions[randomIndex];
		}

		private System.Collections.Generic.List<IntVector> GetAvailableValidPositionsForItemSize(int obstacleSize)
		{
			var availablePositions = new System.Collections.Generic.List<IntVector>();

			// Limits origins so the item stays inside the region. A region of size 8 and an
			// obstacle of size 2 give maxPos 7, so origins 0..6 on each axis and the last cell
			// covered is 7.
			var maxPos = this.region.Config.Size - (obstacleSize - 1);
			for (var i = 0; i < maxPos; i++)
			{
				for (var j = 0; j < maxPos; j++)
				{
					var pos = this.region.Origin + new IntVector(i, j);
					if (CanPlace(pos, obstacleSize))
					{
						availablePositions.Add(pos);
					}
				}
			}

			return availablePositions;
		}

		private bool CanPlace(IntVector pos, int obstacleSize)
		{
			// Items placed earlier in this loop are on the GridMap, so later obstacles avoid them.
			return !Grid.IsOverlapping(this.safeSpaceOrigin, SafeSpaceSize, pos, obstacleSize) &&
				this.GridMap.CanPlace(pos, obstacleSize);
		}

		private IntVector GetRandomPositionForSize(int size)
		{
			// Unity's int Random.Range excludes its upper bound. With region size 8 and size 2,
			// each offset is 0..5.
			var randomPosition = new IntVector(
				UnityEngine.Random.Range(0, region.Config.Size - size),
				UnityEngine.Random.Range(0, region.Config.Size - size)
			);
			return this.region.Origin + randomPosition;
		}

		private IntVector GetRandomSafeSpace()
		{
			return GetRandomPositionForSize(SafeSpaceSize);
		}
	}
}
