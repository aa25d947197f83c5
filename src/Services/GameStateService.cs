/*
 * Owns the loaded GameState and runs writes to it as counted transactions. The first
 * StartTransaction enters write mode via Assert.StartWrite, and the matching last
 * FinishTransaction leaves it, so nested calls share one write window. Save persists the state
 * when its transaction is the outermost one and serialising is enabled. A failing transaction
 * turns serialising off until ResumeSerialising. ManipulateGameState changes state without
 * persisting, and the lifecycle hook forces a save when the app goes to the background.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using NLog;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
    public class GameStateService : IGameStateService
    {
        [Inject]
        public IPersistenceStoreProxy PersistenceStoreProxy { private get; set; }

        [Inject]
        public LifeCycleService LifeCycleService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public ProfileStateService ProfileStateService { private get; set; }

        GameState gameState;

        /// <summary>
        /// Cleared by StopSerialising, including after a failed Save; it stays off until
        /// ResumeSerialising.
        /// </summary>
        bool canSerialise;
        /// <summary>
        /// Depth of nested transactions. Example: a Save inside a Save goes 0→1→2→1→0, and only the
        /// outer call persists.
        /// </summary>
        int transactionCounter;
        bool isRegistered;

        readonly Log Log = Log.Logger<GameStateService>();

        public GameStateService()
        {
            canSerialise = true;
        }

        public void RegisterLifeCycleEvent()
        {
            ErrorAnalyticsService.AddBreadcrumb("game state service: register life cycle event");

            // Guards against subscribing the background save more than once.
            if (!isRegistered)
            {
                isRegistered = true;
                LifeCycleService.OnEnterBackground += () => ForceSaveGameState();
            }
            else
            {
                Log.Warn("GameStateService is already initialized!");
            }
        }

        public IEnumerator<GameState> Load()
        {
            ErrorAnalyticsService.AddBreadcrumb("load game state");

            // The transaction is closed in the continuation, so write mode lasts across the
            // asynchronous load. The state is keyed by the authenticated user's id.
            StartTransaction();
            PersistenceStoreProxy.Init();
            var deviceSpecificUserKey = Authentication.GetUserContext().user_id;
            return PersistenceStoreProxy.LoadGameState(deviceSpecificUserKey).ContinueWith(gameState =>
            {
                this.gameState = gameState.Value;
                FinishTransaction();

                return this.gameState;
            });
        }

        public void Save(System.Action transaction)
        {
            StartTransaction();

            try
            {
                transaction();
            }
            catch (System.Exception e)
            {
                // Closes the transaction before disabling serialising and rethrowing, so the
                // counter stays balanced.
                FinishTransaction();

                StopSerialising();

                throw e;
            }

            FinishTransaction();

            if (canSerialise && transactionCounter == 0)
            {
                PersistenceStoreProxy.SaveGameState(gameState).StartAndCatch();
            }
        }

        public void ManipulateGameState(System.Action transaction)
        {
            StartTransaction();
            // Unlike Save, there is no try block, so an exception here leaves the counter raised
            // and write mode open.
            transaction();
            FinishTransaction();
        }

        public Future<bool> ForceSaveGameState()
        {
            // Flushes Unity PlayerPrefs whether or not game state serialising is allowed.
            PlayerPrefs.Save();

            if (canSerialise)
            {
                ProfileStateService.Update(gameState);
                return PersistenceStoreProxy.ForceSaveGameState(gameState).StartAndCatch();
            }

            // When serialising is stopped, returns a future that yields false.
            return Coroutines.Coroutines.Start<bool>(Coroutines.Coroutines.Yield(false));
        }

        public void ResumeSerialising()
        {
            canSerialise = true;
        }

        public  void StopSerialising()
        {
            PersistenceStoreProxy.StopSerialising();
            canSerialise = false;
        }

        public IEnumerator<bool> ResetUser()
        {
            return PersistenceStoreProxy.ResetUser();
        }

        public string GameStateToFormattedJson()
        {
            return JsonConvert.SerializeObject(gameState, Formatting.Indented);
        }

        void StartTransaction()
        {
            if (transactionCounter == 0)
            {
                Assert.StartWrite();
            }

            transactionCounter++;
        }

        void FinishTransaction()
        {
            transactionCounter--;

            if (transactionCounter == 0)
            {
                Assert.FinishWrite();
            }
        }
    }
}
