/*
 * Shows the popup announcing a newly unlocked scene. Init stores the scene config, checks whether
 * the scene can be unlocked, fills the texts, creates the character, blurs the island and hides
 * its side UI and tooltips; when unlockable it starts the thumbnail download alongside the display
 * animation. The display tween flies the panel in from the flower HUD's level position, and
 * animator events then bring in the character and attach the button listeners. Closing or
 * investigating disposes, restores the island view and hides; closing also refreshes the play
 * button notifications and fires this popup's feature trigger.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using Logger = NLog.Log;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Island
{
	public class SceneUnlockPopupController : PopupSceneController<SceneUnlockPopupController, SceneUnlockPopupRoot>
	{
		private readonly Logger Log = Logger.Logger<SceneUnlockPopupController>();

		private readonly int ShowPopupTrigger = Animator.StringToHash("DisplayPopup");
		private readonly int ThumbnailLoadedParameter = Animator.StringToHash("ThumbnailLoaded");
		private readonly int HasAllPreviousCluesParameter = Animator.StringToHash("HasAllPreviousClues");

		[Inject] public AssetBundleService AssetBundleService { private get; set; }
		[Inject] public HudViewControllerService HudViewControllerService { private get; set; }
		[Inject] public SceneStateService SceneStateService { private get; set; }
		[Inject] public FeatureTriggerController FeatureTriggerController { private get; set; }
		[Inject] public IslandUIController IslandUiController { private get; set; }
		[Inject] public BlurController BlurController { private get; set; }
		[Inject] public IslandTooltipsController IslandTooltipsController { private get; set; }

		private const float TweenDelay = 0.5f;
		private const float TweenTime = 0.3f;
		/// <summary>
		/// The panel waits TweenDelay, then grows from 80% to full scale over TweenTime.
		/// </summary>
		private const float StartScale = 0.8f;

		private SceneConfig config;
		private Sequence showPopupSequence;
		/// <summary>
		/// Set only when the thumbnail download was started, that is when previous clues were
		/// found.
		/// </summary>
		private Future loadingFuture;
		/// <summary>
		/// True when SceneStateService says the scene can be unlocked; it chooses the texts,
		/// whether a thumbnail loads and the animator bools.
		/// </summary>
		private bool previousCluesFound;
		private UICharacterController uiCharacterController;

		public IEnumerator Init(SceneConfig sceneConfig)
		{
			config = sceneConfig;
			previousCluesFound = SceneStateService.CanBeUnlocked(config.SceneId);

			ErrorAnalyticsService.AddBreadcrumb($"scene unlock popup [{config.SceneId}] can get unlocked: {previousCluesFound}");
			Log.Info($"Unlock new scene: {config.SceneId} found previous Clues:{previousCluesFound}");

			InitText();
			InitCharacterController();
			
			BlurController.Blur(BlurCamera.Isometry, this.GetType(), (BlurCameraSnapshotSettings)null);
			
			InjectionFactory.Create<HideIslandSideUICommand>().Execute();
			IslandTooltipsController.Hide();

			if (previousCluesFound)
			{
				// The download runs alongside Display; WaitForActiveSceneRoot holds the sprite
				// back until the popup object is active.
				loadingFuture = DownloadThumbnail().StartAndCatch();
			}
			
			// base.Init runs once Display has waited TweenDelay and started the tween, without
			// waiting for the tween to finish.
			return Display().ContinueWith(() => base.Init());
		}

		public override void Dispose()
		{
			uiCharacterController.SafeDispose();
			loadingFuture.SafeDispose();
			SceneRoot.AnimationEventDispatcher.SafeDispose();

			base.Dispose();
		}

		private void InitText()
		{
			SceneRoot.Title.text = LocalisationService.GetText("popup.scene_unlocked.subtitle");

			var sceneNumber = config.GetGlobalSceneNumber();
			if (previousCluesFound)
			{
				SceneRoot.SceneName.text = LocalisationService.GetSceneName(config.SceneId);
			}
			else
			{
				// Without previous clues the real scene name is not shown; a generic title with
				// the global scene number is used, and the button asks to play the previous scene.
				SceneRoot.SceneName.text = LocalisationService.GetText("popup.scene_unlocked.title_generic", "amount", sceneNumber);
			}
			SceneRoot.SceneNumber.text = sceneNumber.ToString();
			SceneRoot.InvestigateButtonText.text = LocalisationService.GetText(!previousCluesFound ? "popup.scene_unlocked.play_previous_button" : "popup.scene_unlocked.play_button");
			SceneRoot.PlayPreviousSceneText.text = LocalisationService.GetText("popup.scene_unlocked.play_previous");
		}

		private void InitCharacterController()
		{
			// One above the first child canvas found, inactive ones included, so the character
			// sorts above that canvas.
			var sortingOrder = SceneRoot.GetComponentInChildren<Canvas>(true).sortingOrder + 1; 
			uiCharacterController = injectionFactoryCreateCharacterController();
			uiCharacterController.Init(SceneRoot.CharacterContainer, "june", "happy", 1, 75f, LayerConstants.UI, sortingOrder);
		}

		private UICharacterController injectionFactoryCreateCharacterController()
		{
			return InjectionFactory.Create<UICharacterController>();
		}

		private IEnumerator DownloadThumbnail()
		{
			SceneRoot.LoadingIndicator.fillAmount = 0f;
			var downloadMonitor = new DownloadMonitor();
			// Each progress report tweens the fill over 0.1 seconds from its current value, which
			// starts at zero.
			downloadMonitor.OnProgress += (assetBundle, progress) =>
			{
				SceneRoot.LoadingIndicator.DOFillAmount(progress, 0.1f);
			};
			

			return DownloadAssetBundle(downloadMonitor);
		}

		private IEnumerator DownloadAssetBundle(DownloadMonitor downloadMonitor)
		{
			return AssetBundleService.LoadAssetAsync<Sprite>(config.ChapterThumbnailsAssetBundleName(), config.ChapterThumbnailsAssetName(), downloadMonitor)
			                         .Catch(exception =>
			                         {
				                         Log.Warn("No asset bundle or sprite found for: {0}", config.SceneId);
				                         return null;
			                         })
			                         .ContinueWith(sprite => WaitForActiveSceneRoot(sprite))
			                         .OnComplete(sprite => SetThumbnail(sprite));
		}
		

		
		private IEnumerator<Sprite> WaitForActiveSceneRoot(Sprite sprite)
		{
			// Polls once per frame until the popup root is active, which Display sets after its
			// TweenDelay wait.
			while (!SceneRoot.gameObject.activeSelf)
			{
				yield return null;
			}

			yield return sprite;
		}

		private void SetThumbnail(Sprite sprite)
		{
			SceneRoot.SceneThumbnail.sprite = sprite;
			// On this path previousCluesFound is true, since the download only starts then.
			SceneRoot.Animator.SetBool(ThumbnailLoadedParameter, previousCluesFound);
		}

		protected override void AddListeners()
		{
			SceneRoot.CancelButton.onClick.AddListener(OnCloseAction);
			// Clicking the blocking background behaves like the cancel button.
			SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());			
			SceneRoot.InvestigateButton.onClick.AddListener(OnInvestigateButton);
			
			base.AddListeners();
		}

		private void OnInvestigateButton()
		{
			// Hides without resetting the pivot and opens the scene browser once hidden, skipping
			// the close path's notification update and feature trigger.
			Hide(false, OpenSceneBrowserFromIsland).StartAndCatch();
		}

		private void OpenSceneBrowserFromIsland()
		{
			InjectionFactory.Create<OpenSceneBrowserFromIslandCommand>(SceneRoot.InvestigateButton.GetComponent<RectTransform>(), config.ChapterNumber).Execute();
		}

		private IEnumerator Display()
		{
			yield return new WaitForSeconds(TweenDelay);

			InjectionFactory.Create<DeselectionCommand>(false).Execute();
			// The panel flies in from the flower HUD's level position.
			var startPosition = ((FlowersHudViewController)HudViewControllerService.GetController(ResourceType.Flower)).LevelWorldPosition();

			SceneRoot.PopupPanel.localScale = Vector3.one * StartScale;
			SceneRoot.BackgroundCanvasGroup.alpha = 0f;
			SceneRoot.RootCanvasGroup.alpha = 1f;
			
			SceneRoot.gameObject.SetActive(true);

			// Event 0 brings in the character and event 1 attaches the button listeners, so
			// buttons do nothing until the animation reaches that event; other indices are
			// ignored.
			SceneRoot.AnimationEventDispatcher.OnIndexedAction += index =>
			{
				switch (index)
				{
					case 0:
						uiCharacterController.TransitionIn(100, TweenTime, string.Empty);
						break;

					case 1:
						AddListeners();
						break;
				}
			};
			showPopupSequence = DOTween.Sequence();
			// From() starts the panel at the HUD position and moves it to its own spot, while its
			// scale goes from StartScale to 1 and the background fades in, all over TweenTime.
			showPopupSequence.Append(SceneRoot.PopupPanel.DOMoveX(startPosition.x, TweenTime).From().SetEase(Ease.InQuad))
			          .Join(SceneRoot.PopupPanel.DOMoveY(startPosition.y, TweenTime).From())
			          .Join(SceneRoot.BackgroundCanvasGroup.DOFade(1, TweenTime))
			          .Join(SceneRoot.PopupPanel.DOScale(1, TweenTime))
			          .OnComplete(() =>
			          {
				          // Only when the fly-in ends does the animator get the clue flag and the
				          // show trigger.
				          SceneRoot.Animator.SetBool(HasAllPreviousCluesParameter, previousCluesFound);
				          SceneRoot.Animator.SetTrigger(ShowPopupTrigger);
			          });
		}

		public void ShowInvestigateGlow()
		{
			SpriteEffectFactory.AddButtonHighlight(SceneRoot.InvestigateButton.gameObject);
		}
		
		public void HideInvestigateGlow()
		{
			SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.InvestigateButton.gameObject);
		}

		public void Close()
		{
			OnCloseAction();
		}

		protected override void OnCloseAction()
		{
			// Close requests are ignored while the fly-in sequence is still playing.
			if (showPopupSequence is null || !showPopupSequence.IsPlaying())
			{
				InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
				// The notification update and feature trigger run only after the hide coroutine
				// completes.
				Hide(false)
					.ContinueWith(() => UpdatePlayButtonNotification())
					.ContinueWith(() => FeatureTriggerController.Trigger(TriggerOrigin.SceneUnlockPopupClosed))
					.StartAndCatch();
			}
		}

		protected override IEnumerator Hide(bool resetPivot, System.Action onHidden = null)
		{
			// Disposal and island restore happen before the base hide; the character's 0.2 second
			// transition out runs alongside it.
			Dispose();
			ShowIsland();

			uiCharacterController.TransitionOut(100, 0.2f, string.Empty);

			return base.Hide(resetPivot, onHidden);
		}
		
		private void ShowIsland()
		{
			IslandTooltipsController.Display();
			BlurController.Unblur();
		}
		
		private void UpdatePlayButtonNotification()
		{
			IslandUiController.UpdatePlayButtonNotifications();
		}
	}
}
