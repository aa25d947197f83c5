/*
 * Saves and loads the game state through two stores, a LocalPersistenceStore and an
 * SBSPersistenceStore, which Init creates and which must exist before any other call. Ordinary
 * saves are debounced: SaveGameState records the newest state and pushes Save, and OnSaveDelayed
 * later runs only the top entry after any save still running in future has finished.
 * ForceSaveGameState bypasses that queue. On load both stores are read, and ReadData keeps
 * whichever state has the newer MetaState.LastModified.
 */
using System;
using System.Collections.Generic;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class MobilePersistenceStoreProxy : PersistenceStoreProxy, IDisposable, IPersistenceStore, IPersistenceStoreProxy
    {
        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        private IPersistenceStore localPersistenceStore;
        private IPersistenceStore sbsPersistenceStore;
        /// <summary>
        /// Holds pending Save calls. Every entry acts on gameStateToSave, so one run covers them
        /// all and the rest are discarded.
        /// </summary>
        private Stack<Action> saveStack = new Stack<Action>();
        private Future<bool> future;
        private IDisposable saveDelayedAction;
        private GameState gameStateToSave;
        /// <summary>
        /// Records when the last debounced save started; a SaveGameState call more than a minute
        /// after it saves at once instead of waiting.
        /// </summary>
        private DateTime lastTimeSaved;

        private readonly Log Log = Log.Logger<MobilePersistenceStoreProxy>();

        public void Init()
        {
            saveStack = new Stack<Action>();

            localPersistenceStore = InjectionFactory.Create<LocalPersistenceStore>();
            localPersistenceStore.Init();

            sbsPersistenceStore = InjectionFactory.Create<SBSPersistenceStore>();
            sbsPersistenceStore.Init();

            lastTimeSaved = Scheduler.UtcNow;
        }

        public void Dispose()
        {
            saveStack.Clear();
            saveDelayedAction.SafeDispose();
            future.SafeDispose();
        }

        public IEnumerator<OptionalResult<GameState>> LoadGameState(string userId)
        {
            // Cancels any pending delayed save before the state is reloaded.
            saveDelayedAction.SafeDispose();

            return Coroutines.Coroutines.ContinueWith(localPersistenceStore.LoadGameState(userId),
                (OptionalResult<GameState> localState) =>
                    Coroutines.Coroutines.ContinueWith(sbsPersistenceStore.LoadGameState(userId),
                        (OptionalResult<GameState> remoteState) => { return ReadData(localState, remoteState); }));
        }

        public IEnumerator<OptionalResult<GameState>> LoadRemoteGameState(string userId)
        {
            return sbsPersistenceStore.LoadGameState(userId);
        }


        public IEnumerator<bool> SaveGameState(GameState gameState)
        {
            saveDelayedAction.SafeDispose();

            gameStateToSave = gameState;

            saveStack.Push(Save);

            // With the last save 70 seconds ago, the save runs now. With it 30 seconds ago, the
            // save is scheduled 15 seconds out, and each further call in that window cancels the
            // wait and starts it again.
            if (Scheduler.UtcNow - lastTimeSaved > TimeSpan.FromMinutes(1))
            {
                OnSaveDelayed();
            }
            else
            {
                saveDelayedAction = Scheduler.Schedule(GetType().Name, OnSaveDelayed, TimeSpan.FromSeconds(15));
            }

            // Reports true at once; the actual write happens later and its outcome does not reach
            // the caller.
            return Coroutines.Coroutines.Yield(true);
        }

        public IEnumerator<bool> ForceSaveGameState(GameState gameState)
        {
            saveDelayedAction.SafeDispose();

            UpdateMetaState(gameState);
            UpdatePlatforms(gameState);

            // The remote save enumerator is created here but runs only after the local save
            // finishes, through ContinueWith. A CustomException passes through, and any other
            // exception turns the result into false.
            var saveRemotely = sbsPersistenceStore.SaveGameState(gameState);

            return Coroutines.Coroutines.Catch(Coroutines.Coroutines.ContinueWith(localPersistenceStore.SaveGameState(gameState),
                () => saveRemotely),
            (Exception exception) =>
            {
                if (exception is CustomException) { throw exception; }
                return false;
            });
        }

        public IEnumerator<bool> ResetUser()
        {
            saveDelayedAction.SafeDispose();

            return Coroutines.Coroutines.ContinueWith(localPersistenceStore.ResetUser(), () => sbsPersistenceStore.ResetUser());
        }

        public void StopSerialising()
        {
            saveDelayedAction.SafeDispose();
        }

        private OptionalResult<GameState> ReadData(OptionalResult<GameState> localState, OptionalResult<GameState> remoteState)
        {
            if (localState.HasValue)
            {
                // Remote wins ties: when both LastModified values are equal, the remote state is
                // returned. When neither store has a value, the empty remote result is returned.
                if (remoteState.HasValue && remoteState.Value.MetaState.LastModified >= localState.Value.MetaState.LastModified)
                {
                    Log.Info("Chose remote game state");
                    return remoteState;
                }

                Log.Info("Chose local game state");
                return localState;
            }

            Log.Info("Chose remote game state, no local game state found");
            return remoteState;
        }

        private void OnSaveDelayed()
        {
            if (saveStack.Count == 0)
            {
                return;
            }

            // If an earlier debounced save is still running, this waits for it and then calls
            // itself again, so debounced saves do not overlap.
            if (future == null || future.IsCompleted)
            {
                var action = saveStack.Pop();
                saveStack.Clear();
                action.Invoke();
            }
            else
            {
                Coroutines.Coroutines.Start(Coroutines.Coroutines.ContinueWith(future.Await(), () =>
                {
                    OnSaveDelayed();
                }));
            }
        }

        void Save()
        {
            // Stamped before the write starts, so the one-minute check in SaveGameState measures
            // from the moment a save began.
            lastTimeSaved = Scheduler.UtcNow;

            UpdateMetaState(gameStateToSave);
            UpdatePlatforms(gameStateToSave);

            future = Coroutines.Coroutines.Catch(
                    Coroutines.Coroutines.ContinueWith(localPersistenceStore.SaveGameState(gameStateToSave),
                        () => sbsPersistenceStore.SaveGameState(gameStateToSave)),
                (Exception exception) =>
                {
                    if (exception is CustomException) { throw exception; }
                    return false;
                })
                .StartAndCatch();
        }
    }
}
