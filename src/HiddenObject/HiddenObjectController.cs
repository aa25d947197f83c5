/*
 * Drives a hidden object scene from start to playable. Init starts the session, runs the base
 * scene initialization, and then begins loading the deferred sub-scenes. Init does not wait for
 * that loading to finish, while InitForFunnel does. Once the child sub-scenes exist, a fixed chain
 * loads dialogue resources and friends, prepares the scene, shows any pre-scene dialogue and sets
 * up chest sprites. It then hides the loading screen and shows tap-to-start. The screen is kept
 * awake from Init until the end of that chain, after which the device's sleep setting is restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Dialogues;
using Alsanor.Coroutines;
using Alsanor.UnityFramework;

namespace Alsanor.Adv5.HiddenObject {
    public class HiddenObjectController : SceneController<HiddenObjectController, HiddenObjectRoot, HiddenObjectContext> {

        /// <summary>
        /// Its OnReturnFromBackground event is subscribed only after loading completes and is
        /// unsubscribed in Dispose.
        /// </summary>
        [Inject]
        public LifeCycleService LifeCycleService { private get;  set; }

		[Inject]
		public HiddenObjectSession Session { get;  set; }

        [Inject]
        public SceneScoring SceneScoring { get; set; }

        [Inject]
        public BonusBarViewController BonusBarViewController { get; set; }
        
        [Inject]
        public ChestsSpriteLibraryController ChestsSpriteLibraryController { private get; set; }
        
        [Inject]
        public LoadingController LoadingController { private get; set; }

        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }
        
        [Inject]
        public SocialImageService SocialImageService { private get; set; }
        
	    /// <summary>
	    /// Holds the running load of the deferred sub-scenes, so that a restart or Dispose can stop
	    /// an earlier load.
	    /// </summary>
	    private Future loadDeferredFuture;

        //--------------------------------------------------------------------------
        // Inits

        public IEnumerator Init(SceneState scene) {
            // Prevents the device from dimming during loading; the last step of LoadWithDialogues
            // undoes this.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // The session is started before base.Init, so that the commands run later can read
            // Session.Scene.
            Session.Start(scene);
            return base.Init()
                .ContinueWith(StartDeferredSceneLoading);
        }

        public IEnumerator InitForFunnel(SceneState scene) {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            Session.Start(scene);
            return base.Init()
                .ContinueWith(StartAndAwaitDeferredSceneLoading);
        }
        
        public override void Dispose()
        {
            // Unsubscribing here matters because the handler runs commands against scene
            // singletons that are being torn down.
            LifeCycleService.OnReturnFromBackground -= PauseHiddenObjectGameplay;

            loadDeferredFuture.SafeDispose();
            BonusBarViewController.SafeDispose();
            
            base.Dispose();
        }

        public override IEnumerator ChildrenInitialized() {
            return LoadWithDialogues();
        }

        public override IEnumerator ContinueWithChildLoading() {
            LoadingController.RegisterLoadingProgressReporter(LoadingID.HiddenObject, SubSceneLoadProgress);
            // Dialogue loading always reports 0 progress.
            LoadingController.RegisterLoadingProgressReporter(LoadingID.Dialogue, () => 0);
            return base.ContinueWithChildLoading();
        }
        
        /// <summary>
        /// Each step starts only when the previous one has finished. Friends must be loaded before
        /// PrepareSceneCommand, and chest sprites are set up after the pre-scene dialogue.
        /// </summary>
        private IEnumerator LoadWithDialogues() {
            return LoadDialogues()
                .ContinueWith(LoadFriends)
                .ContinueWith(() => InjectionFactory.Create<PrepareSceneCommand>().Execute())
                .ContinueWith(HandleDialogues)
                .ContinueWith(SetupChestSprites)
                .OnComplete(() => {
                    // Subscribed here rather than in Init, so that returning from background
                    // cannot pause a scene that is still loading.
                    LifeCycleService.OnReturnFromBackground += PauseHiddenObjectGameplay;
                    
                    InjectionFactory.Create<HideLoadingScreenCommand>().Execute();
                    InjectionFactory.Create<TapToStartSceneCommand>().Execute();
                })
                .ContinueWith(() => base.ChildrenInitialized())
                .ContinueWith(() => {
                    // Returns the screen to the system sleep setting, but only after
                    // base.ChildrenInitialized has completed.
                    int timeout = SleepTimeout.SystemSetting;
                    Screen.sleepTimeout = timeout;
                    return timeout;
                });
        }

        private IEnumerator LoadDialogues() {
            return InjectionFactory.Create<PreloadDialogueResourcesHOCommand>(Session.Scene).Execute();
        }
        
        private IEnumerator LoadFriends() {
            return SocialFriendsService.LoadFriendsForScene(Session.Scene.Config.ChapterId, Session.Scene.Config.GetSceneNumber())
                .ContinueWith(friends => {
                    // The high score list is filled before the profile images are requested, so it
                    // does not depend on those images arriving.
                    Session.SetHighScoreList(friends);
                    return friends;
                })
                .ContinueWith(friends => PreloadProfileImages(friends));
        }
        
        private void PreloadProfileImages(List<ISocialUser> friends) {
            Coroutines.Coroutines.Start(SocialImageService.PreloadImages(friends)); //Is not awaited due to performance issue on first HO of a chapter
            
            //Load own picture when friends are loaded
            Coroutines.Coroutines.Start(SocialImageService.LoadPicture(SocialFriendsService.GetMeUser().GetPictureUrl()));

        }

        private IEnumerator HandleDialogues() {
            return InjectionFactory.Create<ShowDialogueBeforeHOCommand>().Execute();
        }

	    private void PauseHiddenObjectGameplay() {
            // Returning from background pauses the scene only while scoring is running, for
            // example not before tap-to-start.
            if(SceneScoring.IsActive) {
                InjectionFactory.Create<PauseHiddenObjectGameplayCommand>().Execute();
            }
        }

        private void SetupChestSprites() {
            ChestsSpriteLibraryController.Init(SceneRoot.ChestsSpriteLibrary);
        }
        
        private void StartDeferredSceneLoading()
        {
					// Any earlier deferred load is disposed first, so that at most one is in
					// flight and the field never loses track of a running load.
					loadDeferredFuture.SafeDispose();
	        loadDeferredFuture = LoadChildren(SceneRoot.GetDeferredSubScenes()).StartAndCatch();
        }
        
        public IEnumerator StartAndAwaitDeferredSceneLoading()
        {
	        StartDeferredSceneLoading();
	        // Used by the funnel path, which needs the pause, completion and highscore sub-scenes
	        // to be present before it continues.
	        return Coroutines.Coroutines.Yield(loadDeferredFuture);
        }

    }
}
