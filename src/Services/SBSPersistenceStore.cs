/*
 * Reads and writes the whole game state as JSON in the "game_state" bucket of KeyValueStore. A
 * load makes up to three reads with growing timeouts, retrying only on
 * SbsNetworkingRequestFailedException, then turns the result into a GameState, building a default
 * one for a new user. A write serializes the state and passes HandleMergeConflict to the store,
 * which decides whether a conflicting server copy may be overwritten. Deserialization is wrapped
 * in Assert.StartWrite and Assert.FinishWrite.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Services.Core.Data;
using Alsanor.Services.KeyValueStore;
using static Alsanor.Services.SBS;
using Newtonsoft.Json;
using Alsanor.Services.Core.Exceptions;

namespace Alsanor.Adv5.Services
{
    public class SBSPersistenceStore : IPersistenceStore
    {
        [Inject] public IConfigService ConfigService { private get; set; }
        [Inject] public IScheduler Scheduler { private get; set; }
        [Inject] public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        private const string GameStateBucket = "game_state";
        private const int FormatVersion = 1;

        private readonly Log Log = Log.Logger<SBSPersistenceStore>();

        public void Init()
        {
        }

        public IEnumerator<OptionalResult<GameState>> LoadGameState(string userId)
        {
            Log.Info("Read SBS game state: {0}", userId);

            // The Catch calls nest outward. The innermost catches a failure of the first read and
            // retries with timeout 10, the next catches a failure of that retry and tries timeout
            // 15, and HandleException catches whatever is left. Three networking failures
            // therefore end in CustomNetworkException, while a non-networking error on the first
            // read is rethrown by both retry handlers and becomes a CustomException.
            return Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.Catch(Coroutines.Coroutines.Catch(Coroutines.Coroutines.Catch(
                LoadFromKeyValueStore(5, userId), 
                (Exception exception) => CatchAndRetry(exception, "2/3", 10, userId)),
                (Exception exception) => CatchAndRetry(exception, "3/3", 15, userId)),
                (Exception exception) => HandleException(exception)), 
            (SbsReadResult result) => ReadData(result));
        }

        public IEnumerator<bool> SaveGameState(GameState gameState)
        {
            return WriteData(gameState);
        }

        public IEnumerator<bool> ResetUser()
        {
            Log.Info("Reset User");

            // Resetting writes an empty JSON object over the stored state and goes through the
            // same merge-conflict check as a save.
            return Coroutines.Coroutines.ContinueWith(KeyValueStore.WriteJsonToBucket(GameStateBucket, "{}", FormatVersion, HandleMergeConflict), (SbsWriteResult writeResult) => writeResult.Success);
        }

        private IEnumerator<SbsReadResult> CatchAndRetry(Exception exception, string retryCount, int timeout, string userId)
        {
            if (exception is SbsNetworkingRequestFailedException)
            {
                var message = string.Format("Timeout while reading game state, retry {0}", retryCount);
                
                Log.Debug(message);
                ErrorAnalyticsService.AddBreadcrumb(message);
                
                return LoadFromKeyValueStore(timeout, userId);
            }

            // Any other exception is rethrown so that the next handler out sees it unchanged.
            throw exception;
        }

        private IEnumerator<SbsReadResult> HandleException(Exception exception)
        {
            if (exception is SbsNetworkingRequestFailedException)
            {
                throw new CustomNetworkException(exception);
            }

            throw new CustomException(exception);
        }

        private IEnumerator<SbsReadResult> LoadFromKeyValueStore(int timeout, string userId)
        {
            return KeyValueStore.ReadFromBucket(GameStateBucket, userId, timeout);
        }

        /// <summary>
        /// Passed to WriteJsonToBucket as the conflict handler; returning myData keeps the local
        /// state.
        /// </summary>
        ISbsData HandleMergeConflict(ISbsData myData, ISbsData serverData)
        {
            Assert.StartWrite();
            var remoteGameState = JsonConvert.DeserializeObject<GameState>(serverData.Data);
            var myGameState = JsonConvert.DeserializeObject<GameState>(myData.Data);
            Assert.FinishWrite();

            LogMergeConflict(remoteGameState, myGameState);

            // Refuses the write only when all of these hold: the server copy is strictly newer,
            // both device ids are non-empty, and the ids differ. So a newer server copy with the
            // same device id, or with either id empty, still lets the local state win.
            if (remoteGameState.MetaState.LastModified > myGameState.MetaState.LastModified &&
                !remoteGameState.MetaState.AlsanorDeviceId.IsNullOrEmpty() &&
                !myGameState.MetaState.AlsanorDeviceId.IsNullOrEmpty() &&
                remoteGameState.MetaState.AlsanorDeviceId != myGameState.MetaState.AlsanorDeviceId)
            {
                Exception exception = new Exception("Tried to overwrite the remote game state with an older version.");
                // The three strings are popup text keys passed along with the wrapped exception.
                throw new CustomException(exception, "popup.identity.merge_error.title", "popup.identity.merge_error.body", "popup.identity.merge_error.button");
            }
            return myData;
        }

        private void LogMergeConflict(GameState remoteGameState, GameState myGameState)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("merge conflict");
            // Formatting is wrapped so that a missing MetaState still lets the "merge conflict"
            // header be logged.
            try
            {
                stringBuilder.AppendFormat("last modified - remote: {0}, local: {1}",
                    remoteGameState.MetaState.LastModified,
                    myGameState.MetaState.LastModified);
                stringBuilder.AppendFormat("device id - remote: {0}, local: {1}",
                    remoteGameState.MetaState.AlsanorDeviceId,
                    myGameState.MetaState.AlsanorDeviceId);
            }
            catch (Exception)
            {
            }

            Log.Info(stringBuilder.ToString());
        }

        private OptionalResult<GameState> ReadData(SbsReadResult result)
        {
            Assert.StartWrite();
            GameState gameState = DeserializeRemoteState(result);
            Assert.FinishWrite();

            // Always holds a value, because an empty read becomes a default state rather than an
            // empty result.
            return OptionalResult.Some(gameState);
        }

        private GameState DeserializeRemoteState(SbsReadResult result)
        {
            if (result.IsEmpty())
            {
                Log.Info("new user");
                var config = ConfigService.GetConfig();
                // New users start from the config's default state, with creation and modification
                // times set to now. Their "visit_friends" entry is stamped in microseconds, the
                // same unit the timestamp migration checks.
                GameState gameState = config.CreateDefaultGameState();
                gameState.MetaState.UserCreated = Scheduler.UtcNow;
                gameState.MetaState.LastModified = Scheduler.UtcNow;
                gameState.UserState.MessageQueueState.Queue.Add("visit_friends",
                    Scheduler.UtcNow.ToUnixTimestampInMicroSeconds());

                return gameState;
            }

            return JsonConvert.DeserializeObject<GameState>(result.Data.Data);
        }

        private IEnumerator<bool> WriteData(GameState gameState)
        {
            Log.Info("Save to SBS");

            var settings = CreateSettings();
            var json = JsonConvert.SerializeObject(gameState, settings);

            return
                Coroutines.Coroutines.ContinueWith(KeyValueStore.WriteJsonToBucket(GameStateBucket, json, FormatVersion, HandleMergeConflict), (SbsWriteResult writeResult) => writeResult.Success);
        }

        private JsonSerializerSettings CreateSettings()
        {
            // Outside CI no settings are passed, so Json.NET's defaults apply. In CI each
            // serialization error is logged as a warning with its path and member.
            if (AppEnvironment.GetCurrent() != AppEnvironment.CI)
            {
                return null;
            }

            return new JsonSerializerSettings()
            {
                Error = (sender, args) =>
                {
                    var stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine("error while serialising game state");
                    stringBuilder.AppendLine(string.Format("sender: {0}", sender));
                    stringBuilder.AppendLine(string.Format("current: {0}", args.CurrentObject));
                    stringBuilder.AppendLine(string.Format("path: {0}", args.ErrorContext.Path));
                    stringBuilder.AppendLine(string.Format("member: {0}", args.ErrorContext.Member));
                    Log.Warn(stringBuilder.ToString());
                },
            };
        }
    }
}
