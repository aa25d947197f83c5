/*
 * Shows short text labels that rise above points in the isometry world, with at least half a
 * second between them. SpawnOrQueue spawns a batch of texts right away, one every half second, if
 * the last text's window has passed. Otherwise it queues the batch and schedules a flush for the
 * end of that window. lastSpawnTime is the state both paths share. Init must run first, because
 * spawning reads the view prefab, container and cameras.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace Alsanor.Adv5.Island
{
	public class FloatingTextController : FloatingBaseController
	{
		/// <summary>
		/// Gap in seconds between texts of one batch, and between a batch's last text and the next
		/// batch.
		/// </summary>
		private const float Delay = 0.5f;
		[Inject]
		public IScheduler Scheduler {get;set;}

		private readonly NLog.Log Log = NLog.Log.Logger<FloatingTextController> ();
		private class SpawnInfo
		{
			public Vector3 WorldPos;
			public List<string> Texts;
		}

		private Queue<SpawnInfo> toBeSpawned = new Queue<SpawnInfo>();

		private FloatingTextView view;
		private UnityEngine.Transform container;
		private UnityEngine.Camera isoCamera;
		private UnityEngine.Camera uiCamera;

		/// <summary>
		/// Time at which the latest scheduled text appears; it starts as DateTime.MinValue, so the
		/// first call spawns at once.
		/// </summary>
		private DateTime lastSpawnTime;

		public void Init(FloatingTextView view, UnityEngine.Camera isoCamera, UnityEngine.Camera uiCamera)
		{
			this.view = view;
			this.container = this.view.transform;
			this.isoCamera = isoCamera;
			this.uiCamera = uiCamera;
		}

		public void SpawnOrQueue(Vector3 worldPos, List<string> texts)
		{
			// Example: if texts were spawned at 10.0 s and 10.5 s, lastSpawnTime is 10.5, so any
			// call before 11.0 is queued.
			var earliestValidSpawnTime = lastSpawnTime.AddSeconds (Delay);
			if (Scheduler.UtcNow > earliestValidSpawnTime) {
				SpawnAt(worldPos, texts);
			} else {
				QueueSpawnUntil (worldPos, texts, earliestValidSpawnTime);
			}
		}

		void SpawnAt(Vector3 worldPos, List<string> texts){
			for (int i = 0; i < texts.Count; i++) {
				SpawnAtWithDelay (worldPos, texts[i], i* Delay);
				// After the loop this holds the last text's time, which is t + 1.0 s for three
				// texts started at t; an empty list leaves it unchanged.
				lastSpawnTime = Scheduler.UtcNow + TimeSpan.FromSeconds (i*Delay);
			}
		}

		void SpawnAtWithDelay(Vector3 worldPos, string amount, float delay)
		{
			DOTween.Sequence()
				.AppendInterval(delay)
				.AppendCallback(() => SpawnAndAnimate(worldPos, amount));
		}

		void QueueSpawnUntil(Vector3 worldPos, List<string> texts, DateTime nextAvailableSpawnTime)
		{
			toBeSpawned.Enqueue (new SpawnInfo{ WorldPos = worldPos, Texts = texts });

			var executionTime = nextAvailableSpawnTime - Scheduler.UtcNow;
			// The delay runs from now to the end of the current window; the type name serves as
			// the schedule key.
			Scheduler.Schedule (GetType().ToString(), OnFlushSpawnQueue, executionTime);
		}
			
		void OnFlushSpawnQueue()
		{
			// Entries spawn in queue order within this one call, so each entry's texts start at
			// flush time with their own half-second stagger.
			foreach (var spawnInfo in toBeSpawned) {
				SpawnAt (spawnInfo.WorldPos, spawnInfo.Texts);
			}
			toBeSpawned.Clear ();
		}
			
		void SpawnAndAnimate(Vector3 worldPos, string amount)
		{
			var textItem = Object.Instantiate<FloatingTextItem>(this.view.TextPrefab);
			textItem.gameObject.SetActive(true);
			textItem.Text.text = amount;
			textItem.transform.SetParent(this.container, false);
			textItem.transform.position = worldPos;
			textItem.transform.SetLocalZValueToZero ();

			textItem.FollowWorldPosition.UICamera = uiCamera;
			textItem.FollowWorldPosition.WorldCamera = isoCamera;
			textItem.FollowWorldPosition.WorldPosition = worldPos;

			// The text child moves up 150 local units over 1.6 s with an InCirc ease, and
			// DestroyOwner is called on the item when the move completes.
			textItem.Text.transform
				.DOLocalMoveY(150, 1.6f)
				.SetEase(Ease.InCirc)
				.OnComplete(() => textItem.DestroyOwner());
		}

		public UnityEngine.Color GetColorForResource(ResourceType type)
		{
			switch (type) {
				case ResourceType.Coin:
					return view.CoinColor;

				case ResourceType.Diamond:
					return view.DiamondColor;

				case ResourceType.Energy:
					return view.EnergyColor;

				case ResourceType.Flower:
					return view.FlowerColor;

				case ResourceType.Compass:
					return view.CompassColor;

				case ResourceType.Seasonal:
					return view.SeasonalColor;
				
				// Types without a case throw instead of falling back to a default colour.
				default:
					throw new Exception($"No color defined for type: {type}");
			}
		}

		public string GetIconStringForResource (ResourceType type)
		{
			switch (type) {
				case ResourceType.Coin:
					return TextMeshProConstants.Coins.ToFormattedString();

				case ResourceType.Diamond:
					return TextMeshProConstants.Diamonds.ToFormattedString();

				case ResourceType.Energy:
					return TextMeshProConstants.Energy.ToFormattedString();
					
				case ResourceType.Flower:
					return TextMeshProConstants.Flowers.ToFormattedString();

				case ResourceType.Compass:
					return TextMeshProConstants.Compass.ToFormattedString();

				case ResourceType.Seasonal:
					// Seasonal resources have no icon, so callers get an empty string instead of
					// an exception.
					return string.Empty;

				default:
					throw new Exception($"No icon defined for type: {type}");
			}
		}
	}
}
