using DG.Tweening;
using NLog;
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using static Alsanor.Adv5.Services.SceneChestConfig;

namespace Alsanor.Adv5.HiddenObject
{
	public class PointerClickCommand : IDisposable, ICommand
	{
		private readonly Log Log = Log.Logger<PointerClickCommand>();

		private readonly IEnumerable<Transform> hits;
		private readonly Vector2 clickPosition;
		private Sequence collectItemSequence;

		public PointerClickCommand (IEnumerable<Transform> hits, Vector2 clickPosition)
		{
			this.clickPosition = clickPosition;
			this.hits = hits;
		}

		[Inject]
		public HiddenObjectUIController HiddenObjectUIController { private get; set; }

		[Inject]
		public HintButtonViewController HintButtonController { private get; set; }

		[Inject]
		public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public SceneScoring SceneScoring { private get; set; }

		[Inject]
		public HiddenObjectSession Session { private get; set; }

		[Inject]
		public BonusBarViewController BonusBarViewController { private get; set; }

		public void Execute ()
		{
			if (SceneScoring.IsActive)
			{
				SceneItem item = FindSceneItem();
				TryToCollectItem(item);
			}
		}

		private SceneItem FindSceneItem()
		{
			SceneItem item = null;

			foreach (var transform in hits)
			{
				item = transform.GetComponentInParent<SceneItem>();
				if (item != null)
				{
					break;
				}
			}

			return item;
		}

		private void TryToCollectItem(SceneItem item)
		{
			if (item != null)
			{
				CollectItem(item);
			}
			else
			{
				ResetBonus();
				SceneScoring.MissedTouch();
				HiddenObjectUIController.ShowMissedTouchIcon(clickPosition);
			}
		}

		private void CollectItem(SceneItem item)
		{
			IncreaseBonus();
			CooldownHint(item);
			Session.Collect(item);

			if (Session.FoundAllItems())
			{
				HintButtonController.DisableHint();
			}

			var score = SceneScoring.ApplyScore(item);
		
			// part of finishing the scene is running animations
			// we need to make sure they don't overlap, because they can interfere with each other by triggering OnReset
			// so wait until animations finish to consider the scene finished
			bool sceneFinished = TryToFinishScene();

			if (sceneFinished)
			{
				BonusBarViewController.HideAndDispose();
			}

			// play animation of scored coins popping out of item, moving towards score hud and growing
			var collectItemAnimationTween = InjectionFactory.Create<CollectItemAnimation>(item, score, clickPosition).CreateTween();

			collectItemAnimationTween.OnComplete(() => {
				item.gameObject.SetActive(false);

				// play a íncon and text animation indicating the next item to be searched for
				SceneItem nextSceneItem = TryEnableNextItem();
				HiddenObjectUIController.UpdateItemName(item, nextSceneItem);

				if (sceneFinished) {
					// show jiggle popover and score transfer to score hud
					InjectionFactory.Create<ShowSceneFinishedCommand>().Execute();
				}
			});

			// add glow on collection separate as it depends on animation delay
			item.Item.GetComponent<Renderer>().material = HiddenObjectSceneController.GetFindItemMaterial();
			item.Item.GetComponent<Renderer>().material.DOColor(Color.white, "_TintColor", 0.2f).SetDelay(0.2f).From();

			collectItemSequence = DOTween.Sequence();
			// start animations
			collectItemSequence.Insert(0, collectItemAnimationTween);

			TryToInsertSpawnChest(item, collectItemSequence);

			// populate score / transfer score hud
			collectItemSequence.Play();
		}

		private void TryToInsertSpawnChest(SceneItem item, Sequence sequence)
		{
			if (Session.ItemsWithChests.ContainsKey(item))
			{
				var chestConfig = Session.ItemsWithChests[item].Chest;
				Log.Debug("spawn chest {0}", chestConfig.Id);
				var worldPosition = (Vector2)HiddenObjectSceneController.SceneRoot.Camera.ScreenToWorldPoint(clickPosition);
				var anim = InjectionFactory.Create<SpawnChestAnimation>(chestConfig, worldPosition).CreateTween();
				sequence.Insert(0, anim);
			}
		}

		private void CooldownHint(SceneItem item)
		{
			HintButtonController.Cooldown(item);
		}

		private void IncreaseBonus ()
		{
			BonusBarViewController.IncreaseBonus();
		}

		private void ResetBonus ()
		{
			Session.NoMissedTouch = false;
		}

		private SceneItem TryEnableNextItem()
		{
			SceneItem item = null;
			if (Session.HasNextItem())
			{
				item = Session.DequeueNextItem();
				item.Collider.enabled = true;
			}

			return item;
		}

		private bool TryToFinishScene()
		{
			bool finished = Session.FoundAllItems() && !Session.FinishedScene;
			if (finished)
			{
				InjectionFactory.Create<FinishSceneCommand>().Execute();
			}

			return finished;
		}

		public void Dispose()
		{
			if (collectItemSequence != null)
				collectItemSequence.Kill(false);
		}
	}
}
