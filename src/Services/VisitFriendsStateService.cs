/*
 * Tracks the visit-friends feature: which friend's island is being visited, shrubs the player
 * places there, a daily-capped shrub shop, and who visited the player's own island. Init must be
 * called first with the VisitFriendsState that most methods read and change, and it turns the
 * configured refill hours into refillTime. Friend game states are loaded once per friend id and
 * cached, and the items returned for display include the shrub placed there this session. Shop
 * counters count placements per shrub id and are reset to zero for every shrub config when the
 * refill interval has passed, inside a game-state save.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using static Alsanor.Services.SBS;
using UnityEngine;
using Alsanor.Services.Extensions;

namespace Alsanor.Adv5.Services
{
	public class VisitFriendsStateService : IDisposable
	{
		private string remoteSbsId;
		private readonly Dictionary<string, GameState> gameStateCache = new Dictionary<string, GameState>();
		/// <summary>
		/// Shrubs placed this session per friend id, merged into that friend's loaded items;
		/// cleared on Dispose, unlike state.PlacedShrubs.
		/// </summary>
		private readonly Dictionary<string, IsoItemState> placedShrubsThisSession = new Dictionary<string, IsoItemState>();
		private GameState friendGameState;
		private TimeSpan refillTime = TimeSpan.MaxValue;
		private VisitFriendsState state;

		[Inject]
		public IPersistenceStoreProxy PersistenceStoreProxy { private get; set; }

		[Inject]
		public IsoItemConfigService IsoItemConfigService { private get; set; }

		[Inject]
		public SocialFriendsService SocialFriendsService { private get; set; }

		[Inject]
		public IScheduler Scheduler { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public ConstantsConfigService ConstantsConfigService
		{
			private get;
			set;
		}

		public string RemoteSbsId
		{
			get { return remoteSbsId; }
			// Setting the id also resolves RemoteUser; a null or empty id means no visit is
			// active.
			set
			{
				remoteSbsId = value;
				RemoteUser = SocialFriendsService.GetUserBySbsUserId(remoteSbsId);
			}
		}

		public ISocialUser RemoteUser { get; private set; }

		public void Init(VisitFriendsState state)
		{
			this.state = state;
			// Only whole hours are used; e.g. ShrubRefillInHours of 24 gives a one-day interval.
			refillTime = new TimeSpan(0, ConstantsConfigService.VisitFriendsConfig.ShrubRefillInHours, 0, 0);
		}

		public void Dispose()
		{
			gameStateCache.Clear();
			placedShrubsThisSession.Clear();
		}
			
		public bool IsVisitActive()
		{
			return !RemoteSbsId.IsNullOrEmpty();
		}

		public void PlaceShrub(IsoItemState isoItem)
		{
			// Fixes the shrub at its temporary position as a level-1 item stamped with the current
			// time, records it for the current friend, then increments the shop counter for its
			// item id, starting at 1 if absent.
			isoItem.Level = 1;
			isoItem.Origin = isoItem.TempPosition;
			isoItem.IsInPlacementMode = false;
			isoItem.PlacedTime = Scheduler.UtcNow;
			state.PlacedShrubs.AddOrReplace(RemoteSbsId, isoItem);
			placedShrubsThisSession.TryAdd(RemoteSbsId, isoItem);

			int counter;
			if (state.ShrubShopCounter.TryGetValue(isoItem.Id, out counter))
			{
				counter++;
				state.ShrubShopCounter[isoItem.Id] = counter;
			}
			else
			{
				state.ShrubShopCounter.Add(isoItem.Id, 1);
			}
		}

		public IEnumerator<List<IsoItemState>> GetFriendsIsoItems()
		{
			// Loads or reuses the friend's game state, then yields its iso items once that step
			// completes.
			return GetFriendsGameState().ContinueWith(() => ExtractIsoItems());
		}

		public bool IsShrubAvailable(string id)
		{
			var config = GetShrubConfig(id);
			return config.IsNotNull() && GetAvailableShrubsByConfig(config) > 0;
		}

		public bool CanPlaceForFriend()
		{
			IsoItemState placedShrub;
			// Placing is allowed when nothing is recorded for this friend or the recorded shrub is
			// older than ShrubCleanupInHours.
			return !state.PlacedShrubs.TryGetValue(RemoteSbsId, out placedShrub) || !IsActivePlacedShrub(placedShrub);
		}

		public int GetAvailableShrubsByConfig(IsoItemConfig config)
		{
			int counter;
			if (state.ShrubShopCounter.TryGetValue(config.Id, out counter))
			{
				// Clamped at zero; e.g. DailyCap 3 with counter 1 gives 2, counter 5 gives 0.
				return Mathf.Max(0, config.Shrub.DailyCap - counter);
			}

			return config.Shrub.DailyCap;
		}

		public bool ShrubShopIsFull()
		{
			var shrubConfigs = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub);
			// True only when no shrub config has a counter above zero.
			return !shrubConfigs.Any(config => HasPlacedAnyShrubOfType(config));
		}

		public bool HasAvailableShrubs()
		{
			var shrubConfigs = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub);
			return shrubConfigs.Any(isoItemConfig => IsShrubAvailable(isoItemConfig.Id));
		}

		public bool IsShopComplete()
		{
			var shrubConfigs = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub);
			// True when every shrub type has its full DailyCap available, i.e. each counter is
			// zero or missing.
			return shrubConfigs.All(isoItemConfig => GetAvailableShrubCount(isoItemConfig) == isoItemConfig.Shrub.DailyCap);
		}

		public void CleanupExpiredShrubTimestamps()
		{
			// Pruning runs only once the map exceeds PlcedShrubsMaximumCount, then removes entries
			// placed at least MinimumCleanupDaysCount days ago.
			if (state.PlacedShrubs.Count > ConstantsConfigService.VisitFriendsConfig.PlcedShrubsMaximumCount)
			{
				state.PlacedShrubs.RemoveElements(IsInactiveFriend);
			}
		}

		public OptionalResult<IsoItemState> GetCurrentPlacedShrub(string socialUserSbsUserId)
		{
			IsoItemState result;
			if (state.PlacedShrubs.TryGetValue(socialUserSbsUserId, out result) && IsActivePlacedShrub(result))
			{
				return result;				
			}
			
			return OptionalResult<IsoItemState>.None;
		}

		public TimeSpan GetLastVisitTime(string socialUserSbsUserId)
		{
			IsoItemState result;
			if (state.PlacedShrubs.TryGetValue(socialUserSbsUserId, out result))
			{
				return Scheduler.UtcNow - result.PlacedTime;
			}

			// TimeSpan.MinValue signals that no shrub was ever recorded for this user.
			return TimeSpan.MinValue;
		}

		public void RefreshShopState()
		{
			TimeSpan nextRefillTime = GetNextRefillTime();
			if (nextRefillTime <= TimeSpan.Zero)
			{
				RefillShrubShop();
			}
		}

		public TimeSpan GetNextRefillTime()
		{
			// LastRefillTime plus refillTime minus now; with a 24-hour interval and a refill 20
			// hours ago this gives 4 hours, and zero or less triggers RefillShrubShop.
			return (state.LastRefillTime - Scheduler.UtcNow).Add(refillTime);
		}

		public void RecordIslandVisitor(string socialUserSbsUserId)
		{
			IslandVisitorState islandVisitorState;
			if (state.IslandVisitors.TryGetValue(socialUserSbsUserId, out islandVisitorState))
			{
				islandVisitorState.VisitCount++;
				islandVisitorState.LastVisitTime = Scheduler.UtcNow;
			}
			else if (state.IslandVisitors.Count < ConstantsConfigService.VisitFriendsConfig.IslandVisitorsMaximumsUsersCount ||
				CleanUpIslandVisitors())
			{
				islandVisitorState = new IslandVisitorState()
				{
					LastVisitTime = Scheduler.UtcNow,
				    VisitCount = 1
				};
				state.IslandVisitors.Add(socialUserSbsUserId, islandVisitorState);
			}
		}

		public int GetVisitsCount(string sbsUserId)
		{
			IslandVisitorState islandVisitorState;
			return !state.IslandVisitors.TryGetValue(sbsUserId, out islandVisitorState) ? 0 : islandVisitorState.VisitCount;
		}

		public IEnumerable<string> GetMyIslandVisitors()
		{
			return state.IslandVisitors.Keys;
		}

		private bool CleanUpIslandVisitors()
		{
			var personsToRemove = state
				.IslandVisitors
				.Where((kv) => !IsActiveIslandVisitor(kv.Key))
				.Select(kv => kv.Key)
				.ToArray();

			if (personsToRemove == null || personsToRemove.Length == 0)
			{
				return false;
			}

			personsToRemove.ForEach(e => state.IslandVisitors.Remove(e));
			return true;
		}

		private bool IsActiveIslandVisitor(string socialUSerId)
		{
			// Days is truncated, so 2 days 23 hours counts as 2.
			int days = (Scheduler.UtcNow - state.IslandVisitors[socialUSerId].LastVisitTime).Days;
			return days <= ConstantsConfigService.VisitFriendsConfig.MinimumActivityDaysCount;
		}

		private bool IsInactiveFriend(KeyValuePair<string, IsoItemState> shrubState)
		{
			return (Scheduler.UtcNow - shrubState.Value.PlacedTime).TotalDays >= ConstantsConfigService.VisitFriendsConfig.MinimumCleanupDaysCount;
		}

		private IsoItemConfig GetShrubConfig(string id)
		{
			return IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub).Find(item => item.Id == id);
		}

		private void RefillShrubShop()
		{
			GameStateService.Save(() =>
			{
				// Inside the Save callback, LastRefillTime is set one second before now and every
				// shrub counter is zeroed; a forced save follows.
				state.LastRefillTime = Scheduler.UtcNow.AddSeconds(-1);
				ClearShrubShop();
			});
			GameStateService.ForceSaveGameState();
		}

		private void ClearShrubShop()
		{
			state.ShrubShopCounter.Clear();
			foreach (IsoItemConfig shrubConfig in IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Shrub))
			{
				state.ShrubShopCounter.Add(shrubConfig.Id, 0);
			}
		}

		private int GetAvailableShrubCount(IsoItemConfig shrubConfig)
		{
			int counter;
			state.ShrubShopCounter.TryGetValue(shrubConfig.Id, out counter);
			// Unlike GetAvailableShrubsByConfig this is not clamped, and a missing counter counts
			// as 0.
			return shrubConfig.Shrub.DailyCap - counter;
		}

		private IEnumerator GetFriendsGameState()
		{
			if (gameStateCache.TryGetValue(RemoteSbsId, out friendGameState))
			{
				// A cached state is reused without loading; on the load path the result is cached
				// under the id current when the load completes.
				return Coroutines.Coroutines.Empty();
			}
			return PersistenceStoreProxy.LoadRemoteGameState(RemoteSbsId)
				.ContinueWith((result) =>
							  {
									gameStateCache.TryAdd(remoteSbsId, result.Value);
									return friendGameState = result.Value;
							  });
		}

		private List<IsoItemState> ExtractIsoItems()
		{
			IsoItemState placedShrub;
			if (placedShrubsThisSession.TryGetValue(RemoteSbsId, out placedShrub))
			{
				// A new list is built so the placed shrub is not added to the cached game state's
				// own list.
				var isoItemStates = new List<IsoItemState>();
				isoItemStates.AddRange(friendGameState.UserState.IsoItemState);
				isoItemStates.Add(placedShrub);
				return isoItemStates;
			}

			return friendGameState.UserState.IsoItemState;
		}

		private bool HasPlacedAnyShrubOfType(IsoItemConfig config)
		{
			int counter;
			return state.ShrubShopCounter.TryGetValue(config.Id, out counter) && counter > 0;
		}

		private bool IsActivePlacedShrub(IsoItemState placedShrub)
		{
			double hoursSinceShurbPlaced = (Scheduler.UtcNow - placedShrub.PlacedTime).TotalHours;
			// Inclusive: a shrub placed exactly ShrubCleanupInHours ago still counts as active.
			return hoursSinceShurbPlaced <= ConstantsConfigService.VisitFriendsConfig.ShrubCleanupInHours;
		}
	}
}
