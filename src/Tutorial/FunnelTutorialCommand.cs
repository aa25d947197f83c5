/*
 * Runs the first-run tutorial as a sequence of phases that can be resumed, chosen by the step that
 * TutorialStateService reports. Execute locks the back button and stops game-state serialising,
 * runs TryToStartAnyTutorial, and then undoes both. The three phases are the captions, intro video
 * and hidden-object scene; placing the garden chairs on the island; and finishing the chairs. Each
 * phase is a chain of coroutines joined with ContinueWith, mostly made of small commands built by
 * InjectionFactory. The phases share two fields: isIslandPrepared, so the island loads at most
 * once per run, and originalDuration, which carries the chair upgrade duration from
 * SetupPlaceChairsConfig to RevertPlaceChairsConfig.
 */
using System.Collections;
using Alsanor.Adv5.Cliffhanger;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine.UI;
using Alsanor.Adv5.Dialogues;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.Adv5.Tutorial
{
	/// <summary>
	/// Acts as an asynchronous command whose Execute coroutine is the whole tutorial; every
	/// dependency comes in through the injected properties below.
	/// </summary>
	public class FunnelTutorialCommand : ICommandAsync
	{
		[Inject] public SceneLoader SceneLoader { private get; set; }

		[Inject] public SceneStateService SceneStateService { private get; set; }

		[Inject] public InjectionFactory InjectionFactory { private get; set; }

		[Inject] public IBackButtonService BackButtonService { private get; set; }

		[Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }

		[Inject] public LoadingController LoadingController { private get; set; }

		[Inject] public IGameStateService GameStateService { private get; set; }

		[Inject] public ConstantsConfigService ConstantsConfigService { private get; set; }

		[Inject] public TutorialStateService TutorialStateService { private get; set; }

		[Inject] public ITrackingService TrackingService { private get; set; }

		[Inject] public AudioService AudioService { private get; set; }

		[Inject] public AssetBundleService AssetBundleService { private get; set; }

		[Inject] public IAdjustService AdjustService { private get; set; }

		[Inject] public IFacebookService FacebookService { private get; set; }

		[Inject] public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		[Inject] public FunnelIsoItemDownloader IsoItemDownloader { private get; set; }

		[Inject] public UICameraService UICameraService { private get; set; }

		/// <summary>
		/// Set to true at the end of TryPreparingIslandForFunnel. When one run goes from chair
		/// placement straight into finishing the chairs, the second phase reuses the island that is
		/// already loaded. A fresh instance starts at false, so a run that resumes at the finishing
		/// step loads the island itself.
		/// </summary>
		private bool isIslandPrepared;

		/// <summary>
		/// -1 means no duration has been saved. A run that resumes at FinishChairsOnIslandStep
		/// never calls SetupPlaceChairsConfig, so RevertPlaceChairsConfig leaves the config as it
		/// is.
		/// </summary>
		private int originalDuration = -1;

		#region Entry

		/// <summary>
		/// RevertTutorialSetup runs only after the yielded tutorial coroutine has completed.
		/// </summary>
		public IEnumerator Execute()
		{
			ErrorAnalyticsService.AddBreadcrumb("start funnel");
			#region SetupTrackingEnv
			ApplyTutorialSetup();
			#endregion
			yield return TryToStartAnyTutorial();
			RevertTutorialSetup();
		}

		/// <summary>
		/// Mirrors RevertTutorialSetup. Serialising stays off for the whole tutorial, except inside
		/// UpdateFunnelStep.
		/// </summary>
		public void ApplyTutorialSetup()
		{
			BackButtonService.Disable(false);
			BackButtonService.IsLocked = true;
			GameStateService.StopSerialising();
		}

		public void RevertTutorialSetup()
		{
			BackButtonService.IsLocked = false;
			BackButtonService.Enable(false);
			GameStateService.ResumeSerialising();
		}

		private IEnumerator TryToStartAnyTutorial()
		{
			// Keeps the device awake for the tutorial. The system setting comes back at the end of
			// this method.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// The three checks are separate ifs, not else-ifs. Each phase ends by writing the next
			// step, so one call can run StartStep, then PlaceChairsOnIslandStep, then
			// FinishChairsOnIslandStep in a row.
			if (TutorialStateService.GetCurrentStep() == FunnelConstants.StartStep)
			{

				// The back button is usable only during the captions and hidden-object phase, and
				// it is disabled again once that phase finishes.
				BackButtonService.Enable(true);
				InjectionFactory.Create<BlockNotificationsCommand>().Execute();
				yield return
					Captions().ContinueWith(() => HiddenObjectGameplay()).ContinueWith(() =>
							{
								UpdateFunnelStep(FunnelConstants.PlaceChairsOnIslandStep);
							}
						);
				BackButtonService.Disable(true);
			}

			// FinishChairsOnIslandStep is written before the dialogue is shown. A later run that
			// finds this step skips both the placement and the dialogue.
			if (TutorialStateService.GetCurrentStep() == FunnelConstants.PlaceChairsOnIslandStep)
			{

				yield return
					TryPreparingIslandForFunnel()
						.ContinueWith(() => PlaceChairsOnIsland())
						.ContinueWith(() => { UpdateFunnelStep(FunnelConstants.FinishChairsOnIslandStep); })
						.ContinueWith(() => { BackButtonService.Enable(true); })
						.ContinueWith(() => ShowFunnelDialogue())
						.ContinueWith(() => { BackButtonService.Disable(true); });
			}
			// The last phase writes UnlockSeasonStep, which none of these checks match. A later
			// Execute therefore only applies and reverts the setup and sets the sleep timeout.
			if (TutorialStateService.GetCurrentStep() == FunnelConstants.FinishChairsOnIslandStep)
			{

				yield return
					TryPreparingIslandForFunnel()
						.ContinueWith(() => FinishChairsOnIsland())
						.ContinueWith(() => InjectionFactory.Create<RestoreIslandUIButtonsCommand>().Execute())
						.ContinueWith(() =>
							{
								UpdateFunnelStep(FunnelConstants.UnlockSeasonStep);
							}
						)
						.ContinueWith(() => { InjectionFactory.Create<ResetNotificationProvidersCommand>().Execute(); })
						.ContinueWith(() => { AdjustService.Track(AdjustEventConstants.FunnelCompleted); })
						.ContinueWith(() => { FacebookService.Track(FacebookEventConstants.FunnelCompleted); });
			}
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		/// <summary>
		/// The callback does nothing, so this coroutine only waits until the intro clip is loaded.
		/// PlayIntroMusic loads the clip again and is the one that plays it.
		/// </summary>
		private IEnumerator LoadIntroMusic()
		{
			return AssetBundleService.LoadAssetAsyncIfAvailable<AudioClip>(
				AssetBundleConstants.IntroMusicBundleName,
				AssetBundleConstants.IntroMusicAssetName,
				audioClip => { }
			);
		}

		private IEnumerator PlayIntroMusic()
		{
			return AssetBundleService.LoadAssetAsyncIfAvailable<AudioClip>(
				AssetBundleConstants.IntroMusicBundleName,
				AssetBundleConstants.IntroMusicAssetName,
				audioClip =>
				{
					AudioService.PlayMusic(audioClip, false);
				}
			);
		}

		/// <summary>
		/// The cliffhanger scene loads additively on top of the captions scene. The same
		/// hideLoadingScreen action is given to controller.Init and is also called directly once
		/// the music has loaded. Each call starts the music coroutine without waiting for it and
		/// hides the loading screen. The three funnel events are sent in order: end of loading
		/// screen, start of video before Play, and end of video after Play.
		/// </summary>
		private IEnumerator IntroVideo()
		{
			Action hideLoadingScreen = () =>
			{
				PlayIntroMusic().Start();
				InjectionFactory.Create<HideLoadingScreenCommand>().Execute();
			};
			return SceneLoader
				.Load<CliffhangerController>(
					typeof(CliffhangerRoot),
					LoadSceneMode.Additive,
					true
				)
				.ContinueWith((CliffhangerController controller) =>
						controller
							.Init(FunnelConstants.IntroAssetName, hideLoadingScreen)
							.ContinueWith(() => { return LoadIntroMusic(); })
							.ContinueWith(() =>
								{
									hideLoadingScreen();
									TrackingService.TrackFunnel(FunnelTrackingStep.EndLoadingScreen, false);
									TrackingService.TrackFunnel(FunnelTrackingStep.StartVideo, false);
									return controller.Play();
								}
							).ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.EndVideo, false); })
				);
		}

		/// <summary>
		/// Old progress callbacks are cleared before CaptionsLoadProgress is registered, so the
		/// FunnelCaptions loading bar follows only this method. The captions scene replaces the
		/// current scene, and the intro video plays over it. After the video, the iso-item download
		/// starts in the background while the captions controller is awaited.
		/// </summary>
		private IEnumerator Captions()
		{
			LoadingController.ClearProgressCallbacks();
			LoadingController.RegisterLoadingProgressReporter(LoadingID.FunnelCaptions, CaptionsLoadProgress);
			return SceneLoader
				.Load<FunnelCaptionsController>(
					typeof(FunnelCaptionsRoot),
					LoadSceneMode.Single
					, false
				)
				.ContinueWith((FunnelCaptionsController controller) =>
						IntroVideo().ContinueWith(() =>
							{
								DownloadIsoItems();
								return controller.Await();
							}
						)
				).ContinueWith(() =>
					{
						TrackingService.TrackFunnel(FunnelTrackingStep.StartLoadingScreen_2, false);
					}
				);
		}

		/// <summary>
		/// The cliffhanger root is checked first because it is loaded on top of the captions root.
		/// With both roots loaded the result is 0.72, with only the captions root it is 0.44, and
		/// with neither it is 0.16.
		/// </summary>
		private float CaptionsLoadProgress()
		{
			if (SceneLoader.HasRootLoaded(typeof(CliffhangerRoot)))
			{
				return 0.72f;
			}
			else if (SceneLoader.HasRootLoaded(typeof(FunnelCaptionsRoot)))
			{
				return 0.44f;
			}
			else
			{
				return 0.16f;
			}
		}

		#endregion

		#region hidden object

		private IEnumerator HiddenObjectGameplay()
		{
			// The scene state is fetched before the loading screen is shown. It is later passed to
			// InitForFunnel.
			var scene = SceneStateService.GetScene(FunnelConstants.FirstSceneId);
			return LoadingController.Display(false, 0.5f)
				.ContinueWith(() => SceneLoader
						.Load<HiddenObjectController>(
							typeof(HiddenObjectRoot),
							LoadSceneMode.Single
							, true
						)
						.ContinueWith((HiddenObjectController controller) =>
							{
								// Scene chests are turned off for the guided play-through. They
								// are turned back on after WaitForFinishSceneCommand and before
								// the highscore screen reaches its final state.
								InjectionFactory.Create<DisableSceneChestsCommand>().Execute();
								return controller;
							}
						)
						.ContinueWith((controller) =>
							{
								return controller.InitForFunnel(scene);
							}
						)
						.ContinueWith(() =>
							{
								InjectionFactory.Create<HideQuitButtonCommand>().Execute();
							}
						)
						.ContinueWith(() =>
							{
								InjectionFactory.Create<CustomizeTutorialHighscoreScreenCommand>().Execute();
							}
						)
						.ContinueWith(() => InjectionFactory.Create<WaitForStartSceneCommand>().Execute())
						.ContinueWith(() => InjectionFactory.Create<HintFirstItemsCommand>().Execute())
						.ContinueWith(() => InjectionFactory.Create<WaitForFinishSceneCommand>().Execute())
						.ContinueWith(() =>
							{
								InjectionFactory.Create<EnableSceneChestsCommand>().Execute();
							}
						)
						.ContinueWith(() => InjectionFactory.Create<AwaitHighscoreScreenFinalStateCommand>().Execute())
						.ContinueWith(() =>
							{
								InjectionFactory.Create<ShowBackToIslandHighlightCommand>().Execute();
							}
						)
						.ContinueWith(() => InjectionFactory.Create<AwaitHighscoreIslandButtonTouchCommand>().Execute())
				);
		}

		#endregion

		#region downloading

		/// <summary>
		/// Fire-and-forget: the download is started with Start and not yielded. A failure only adds
		/// a breadcrumb, so the captions phase goes on whether or not the download works.
		/// </summary>
		private void DownloadIsoItems()
		{
			InjectionFactory.Create<DownloadIsoItemsCommand>(IsoItemDownloader, true).Execute()
				.Catch((exception) =>
					ErrorAnalyticsService.AddBreadcrumb(
						"Couldn't download iso items in background, will try again later"))
				.Start();
		}

		#endregion

		#region chairs

		/// <summary>
		/// The chair config is changed before anything is shown, so the chairs bought in the shop
		/// use the tutorial start timer and the highlighted buy button.
		/// </summary>
		private IEnumerator PlaceChairsOnIsland()
		{
			SetupPlaceChairsConfig();
			TrackingService.TrackFunnel(FunnelTrackingStep.EndLoadingScreen_3, false);
			InjectionFactory.Create<HideLoadingScreenCommand>().Execute();
			// The order is a delay, the shop highlight, another delay, then a speech bubble. After
			// that the flow waits for the shop touch, shows the shop, waits for a card touch, buys
			// the chairs and customises the context menu. A second bubble then waits for
			// placement, the chairs are placed, the customisation is reverted, and after one
			// second the fade is tracked.
			return Coroutines.Coroutines.Yield(new WaitForSeconds(FunnelConstants.SpeechBubbleDelay))
				.ContinueWith(() => { InjectionFactory.Create<HighlightShopButtonCommand>().Execute(); })
				.ContinueWith(() => new WaitForSeconds(FunnelConstants.SpeechBubbleDelay))
				.ContinueWith(() =>
					InjectionFactory.Create<ShowFunnelSpeechBubbleCommand>("tutorial.funnel_island1", SpeechBubbleArrowPosition.BottomLeft).Execute()
				)
				.ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.IslandOpened, false); })
				.ContinueWith(() => InjectionFactory.Create<AwaitShopButtonTouchCommand>().Execute())
				.ContinueWith(() =>
				{
					InjectionFactory.Create<HideFunnelSpeechBubbleCommand>(SpeechBubbleArrowPosition.BottomLeft).Execute();
				}).ContinueWith(() => { InjectionFactory.Create<FadeOutShopButtonCommand>().Execute(); })
				.ContinueWith(() => InjectionFactory.Create<ShowFunnelShopCommand>().Execute())
				.ContinueWith(() => InjectionFactory.Create<AwaitShopCardTouchCommand>().Execute())
				.ContinueWith(() => { InjectionFactory.Create<BuyGardenChairsCommand>().Execute(); }).ContinueWith(() => { InjectionFactory.Create<LookAtChairsCommand>().Execute(); }).ContinueWith(() => { InjectionFactory.Create<CustomiseTutorialContextMenuCommand>().Execute(); }).ContinueWith(() => InjectionFactory.Create<ShowFunnelSpeechBubbleCommand>("tutorial.funnel_island2", SpeechBubbleArrowPosition.None).Execute()).ContinueWith(() => InjectionFactory.Create<AwaitGardenChairPlacementTouchCommand>().Execute()).ContinueWith(() =>
			{
				InjectionFactory
					.Create<HideFunnelSpeechBubbleCommand>(SpeechBubbleArrowPosition.None).Execute();
			}).ContinueWith(() => { InjectionFactory.Create<PlaceGardenChairsCommand>().Execute(); }).ContinueWith(() => { InjectionFactory.Create<RevertTutorialCustomisationCommand>().Execute(); }).ContinueWith(() => AwaitConstants.WaitOneSecond).ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.FadeToBlack, false); });
		}

		/// <summary>
		/// The loading screen covers the island while the island is hidden and the dialogue runs
		/// with touch unblocked. Touch is blocked again and the island is shown behind a second
		/// loading screen. That loading screen stays up until FinishChairsOnIsland calls
		/// LoadingController.Hide, because TryPreparingIslandForFunnel does nothing when the island
		/// is already prepared.
		/// </summary>
		private IEnumerator ShowFunnelDialogue()
		{
			return LoadingController.Display(true, FunnelConstants.WaitUntilDialogueAppears)
				.ContinueWith(() => { InjectionFactory.Create<SetIslandVisibleCommand>(false).Execute(); })
				.ContinueWith(() => { InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute(); })
				.ContinueWith(() => InjectionFactory.Create<ShowFunnelDialogueCommand>().Execute())
				.ContinueWith(() => LoadingController.Display(true, 0.5f))
				.ContinueWith(() => InjectionFactory.Create<BlockTouchInFunnelCommand>().Execute())
				.ContinueWith(() => { InjectionFactory.Create<SetIslandVisibleCommand>(true).Execute(); })
				.ContinueWith(() => InjectionFactory.Create<HideDialogueSceneCommand>().Execute());
		}

		/// <summary>
		/// The timer command is run first. After GardenChairsEndTimer the construction is
		/// highlighted with a bubble until the player touches it. The upgrade is then accepted and
		/// the chair config restored, before the scene unlock popup is awaited and prepared.
		/// </summary>
		private IEnumerator FinishChairsOnIsland()
		{
			return InjectionFactory
				.Create<SetGardenChairsTimerCommand>().Execute()
				.ContinueWith(() => { InjectionFactory.Create<LookAtChairsCommand>().Execute(); })
				.ContinueWith(() => InjectionFactory.Create<BlockTouchInFunnelCommand>().Execute())
				.ContinueWith(() => LoadingController.Hide())
				.ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.WaitChairs, false); })
				.ContinueWith(() => new WaitForSeconds(FunnelConstants.GardenChairsEndTimer))
				.ContinueWith(() =>
					InjectionFactory.Create<ShowFunnelSpeechBubbleCommand>("tutorial.funnel_island3", SpeechBubbleArrowPosition.None).Execute()
				)
				.ContinueWith(() => { InjectionFactory.Create<HighlightChairConstructionCommand>(true).Execute(); })
				.ContinueWith(() => InjectionFactory.Create<AwaitGardenChairsFinishTouchCommand>().Execute())
				.ContinueWith(() =>
				{
					InjectionFactory
						.Create<HideFunnelSpeechBubbleCommand>(SpeechBubbleArrowPosition.None).Execute();
				})
				.ContinueWith(() =>
				{
					InjectionFactory.Create<HighlightChairConstructionCommand>(false).Execute();
				})
				.ContinueWith(() =>
				{
					InjectionFactory.Create<AcceptGardenChairsUpgradeCommand>().Execute();
				})
				.ContinueWith(() =>
				{
					RevertPlaceChairsConfig();
				})
				.ContinueWith(() =>
					InjectionFactory.Create<WaitForSceneControllerCommand>(typeof(SceneUnlockPopupController))
						.Execute()
				)
				.ContinueWith(() =>
				{
					InjectionFactory.Create<PrepareSceneUnlockPopupCommand>().Execute();
				})
				.ContinueWith(() => new WaitForSeconds(FunnelConstants.UnlockScenePopupDuration))
				.ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.JuneLevelUp, false); })
				.ContinueWith(() => InjectionFactory.Create<AwaitSceneUnlockTouchCommand>().Execute())
				.ContinueWith((closedSceneUnlockPopup) => TryShowPlayButtonTutorial(closedSceneUnlockPopup))
				.ContinueWith(() => InjectionFactory.Create<OpenSceneBrowserFromIslandCommand>(new RectTransform()).Execute())
				.ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.SceneBrowserOpened, false); })
				.ContinueWith(() => { InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute(); });
		}

		/// <summary>
		/// For true, the side UI is hidden and the play button is highlighted. After twice
		/// SpeechBubbleDelay the bottom-right bubble appears and stays until the play button is
		/// touched. For false, the empty coroutine lets the chain go straight on to opening the
		/// scene browser.
		/// </summary>
		private IEnumerator TryShowPlayButtonTutorial(bool closedSceneUnlockPopup)
		{
			if (closedSceneUnlockPopup)
			{
				InjectionFactory.Create<HideIslandSideUICommand>().Execute();
				InjectionFactory.Create<HighlightPlayButtonCommand>().Execute();
				return Coroutines.Coroutines.Yield(new WaitForSeconds(FunnelConstants.SpeechBubbleDelay*2))
					.ContinueWith(() => InjectionFactory.Create<ShowFunnelSpeechBubbleCommand>("tutorial.funnel_island4", SpeechBubbleArrowPosition.BottomRight).Execute()
					).ContinueWith(() => { TrackingService.TrackFunnel(FunnelTrackingStep.CloseLevelUpPopup, true); }).ContinueWith(() => InjectionFactory.Create<AwaitPlayButtonTouchCommand>().Execute()).ContinueWith(() =>
					{
						InjectionFactory
							.Create<HideFunnelSpeechBubbleCommand>(SpeechBubbleArrowPosition.BottomRight).Execute();
					});
			}
			return Coroutines.Coroutines.Empty();
		}

		#endregion

		#region islands

		private IEnumerator TryPreparingIslandForFunnel()
		{
			if (!isIslandPrepared)
			{
				// Notifications are blocked and the quit-funnel provider is added only when the
				// island is not yet prepared.
				InjectionFactory.Create<BlockNotificationsCommand>().Execute();
				InjectionFactory.Create<AddQuitFunnelNotificationProviderCommand>().Execute();
				// The island scene replaces the current one. The flag is set only after init,
				// preparation and any dialogue preload have finished.
				return LoadingController.Display(false, 0.5f)
					.ContinueWith(() => SceneLoader
							.Load<IslandController>(
								typeof(IslandRoot),
								LoadSceneMode.Single
								, true
							)
							.ContinueWith((IslandController controller) => controller.InitForFunnel())
							.ContinueWith(() => InjectionFactory.Create<PrepareIslandForFunnelCommand>().Execute())
							.ContinueWith(() => TryPreloadDialogues())
							.ContinueWith(() => isIslandPrepared = true)
					);
			}
			return Coroutines.Coroutines.Empty();
		}

		private IEnumerator TryPreloadDialogues()
		{
			// Only the chair-placement phase shows the funnel dialogue, so a run that resumes at
			// the finishing step skips the preload.
			if (TutorialStateService.GetCurrentStep() == FunnelConstants.PlaceChairsOnIslandStep)
			{
				return InjectionFactory.Create<PreloadFunnelDialoguesCommand>().Execute();
			}
			return Coroutines.Coroutines.Empty();
		}

		private IEnumerator TryPrepareIslandForTutorialSeason()
		{
			if (!isIslandPrepared)
			{
				return SceneLoader
					.Load<IslandController>(
						typeof(IslandRoot),
						LoadSceneMode.Single
						, false
					)
					.ContinueWith(() => isIslandPrepared = true);
			}
			return Coroutines.Coroutines.Empty();
		}

		#endregion

		#region utils
		private void SetupPlaceChairsConfig()
		{
			// Assumes the garden chair config exists and has at least one level config. Only level
			// 0's upgrade duration is changed.
			var configResult = IsoItemConfigService.GetConfig(FunnelConstants.GardenChairsId);
			var config = configResult.Value;

			// The duration is saved before it is overwritten, so RevertPlaceChairsConfig can put
			// it back.
			originalDuration = config.LevelConfigs[0].Upgrade.Duration;

			config.LevelConfigs[0].Upgrade.Duration = FunnelConstants.GardenChairsStartTimer;
			config.HighlightBuyButton = true;
		}

		private void RevertPlaceChairsConfig()
		{
			// NOTE: this is a safety measure that could be removed since it assumes. if the user reaches
			// this step then he already placed the chairs
			if (originalDuration != -1)
			{
				var configResult = IsoItemConfigService.GetConfig(FunnelConstants.GardenChairsId);
				var config = configResult.Value;

				// Restores both fields that SetupPlaceChairsConfig changed.
				config.LevelConfigs[0].Upgrade.Duration = originalDuration;
				config.HighlightBuyButton = false;
			}
		}

		/// <summary>
		/// Serialising runs only while the step command executes. It is stopped again so the rest
		/// of the tutorial stays unsaved until the next step change.
		/// </summary>
		private void UpdateFunnelStep(string step)
		{
			GameStateService.ResumeSerialising();
			InjectionFactory.Create<UpdateTutorialStepCommand>(step).Execute();
			GameStateService.StopSerialising();
		}

		#endregion
	}
}
