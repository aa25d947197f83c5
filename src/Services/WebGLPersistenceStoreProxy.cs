/*
 * Saves and loads the game state through a single SBSPersistenceStore, created in Init. Both
 * SaveGameState and ForceSaveGameState record the newest state, push Save and schedule
 * OnSaveDelayed, after two seconds or one millisecond. OnSaveDelayed runs only the top Save, first
 * waiting for any SBS save still running in future. Unlike the base class, it writes
 * FacebookService.FacebookId() into MetaState as the device id.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class WebGLPersistenceStoreProxy : PersistenceStoreProxy, IDisposable, IPersistenceStore, IPersistenceStoreProxy
    {
        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        private IPersistenceStore sbsPersistenceStore;
        private Future<bool> future;
        private Stack<Action> saveStack;
        private IDisposable saveDelayedAction;
        private GameState gameStateToSave;

        public void Init()
        {
            saveStack = new Stack<Action>();

            sbsPersistenceStore = InjectionFactory.Create<SBSPersistenceStore>();
            sbsPersistenceStore.Init();
        }

        public void Dispose()
        {
            saveDelayedAction.SafeDispose();
            future.SafeDispose();
        }

        public IEnumerator<OptionalResult<GameState>> LoadGameState(string userId)
        {
            saveDelayedAction.SafeDispose();

            return sbsPersistenceStore.LoadGameState(userId);
        }

        public IEnumerator<OptionalResult<GameState>> LoadRemoteGameState(string userId)
        {
            return sbsPersistenceStore.LoadGameState(userId);
        }

        public IEnumerator<bool> SaveGameState(GameState gameState)
        {
            gameStateToSave = gameState;

            saveStack.Push(Save);

            // The previously scheduled action is not disposed first. Whichever callback runs first
            // clears saveStack, so later callbacks that find the stack empty return without
            // saving.
            saveDelayedAction = Scheduler.Schedule(GetType().Name, OnSaveDelayed, TimeSpan.FromSeconds(2));

            return Coroutines.Coroutines.Yield(true);
        }

        /// <summary>
        /// Forced saves go through the same queue with a one-millisecond delay, so they still wait
        /// for a running save and still report true at once.
        /// </summary>
        public IEnumerator<bool> ForceSaveGameState(GameState gameState)
        {
            gameStateToSave = gameState;

            saveStack.Push(Save);

            saveDelayedAction = Scheduler.Schedule(GetType().Name, OnSaveDelayed, TimeSpan.FromMilliseconds(1));

            return Coroutines.Coroutines.Yield(true);
        }

        public IEnumerator<bool> ResetUser()
        {
            saveDelayedAction.SafeDispose();

            return sbsPersistenceStore.ResetUser();
        }

        public void StopSerialising()
        {
            saveDelayedAction.SafeDispose();
        }

        protected override void UpdateMetaState(GameState gameState)
        {
            var timeTravelOffsetInSeconds = gameState.UserState.TimeTravelState == null
                ? 0
                : gameState.UserState.TimeTravelState.CurrentDeltaTime;

            gameState.MetaState.LastModified = Scheduler.UtcNow.AddSeconds(-timeTravelOffsetInSeconds);
            gameState.MetaState.AlsanorDeviceId = FacebookService.FacebookId();
        }

        private void OnSaveDelayed()
        {
            if (saveStack.Count == 0)
            {
                return;
            }

            if (future == null || future.IsCompleted)
            {
                var action = saveStack.Pop();
                saveStack.Clear();
                action.Invoke();
            }
            else
            {
                // Waits for the running save and then retries, so SBS writes from this class do
                // not overlap.
                Coroutines.Coroutines.ContinueWith(future.Await(), () =>
                {
                    OnSaveDelayed();

                    return;
                }).StartAndCatch();
            }
        }

        void Save()
        {
            UpdateMetaState(gameStateToSave);
            UpdatePlatforms(gameStateToSave);

            // No lastTimeSaved is kept here, so every save waits its scheduled delay however long
            // ago the last one ran.
            future = sbsPersistenceStore.SaveGameState(gameStateToSave).StartAndCatch();
        }
    }
}
