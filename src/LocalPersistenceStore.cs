/*
 * Keeps one user's game state as a JSON file on the device, behind the coroutine-based
 * IPersistenceStore interface. Init builds the file path from the signed-in user's id. It must run
 * before any load, save or reset, because all three use that path. Each of those steps reads,
 * writes or deletes the file synchronously. The coroutine then yields a single result, which is
 * either an optional state or a success flag.
 */
namespace Alsanor.Adv5
{
    using System;
    using Alsanor.Adv5.Services;
    using System.Collections.Generic;
    using System.IO;
    using Coroutines;
    using Newtonsoft.Json;
    using NLog;
    using UnityEngine;

    public class LocalPersistenceStore : IPersistenceStore
    {
        private readonly Log Log = Log.Logger<LocalPersistenceStore>();
        /// <summary>
        /// Full path of the JSON file; it stays null until Init runs.
        /// </summary>
        private string storageFile;

        public LocalPersistenceStore()
        {
        }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Init()
        {
            // The file is named after the user id from the current authentication context, so each
            // signed-in user gets a separate file.
            var userId = Alsanor.Services.SBS.Authentication.GetUserContext().user_id;
            storageFile = Path.Combine(GetCachePath(), $"{userId}.json");
            Log.Debug("Initialized local persistence store with: {0}", storageFile);
        }

        public IEnumerator<OptionalResult<GameState>> LoadGameState(string userId)
        {
            // The userId argument is not used; the path fixed in Init decides which file is read.
            Log.Info("Read local game state. User id: {0} is ignored.", userId);
            GameState gameState = null;
            // A missing file is not an error: gameState stays null and the coroutine yields None.
            if (File.Exists(storageFile))
            {
                try
                {
                    Log.Debug("Read local game state");
                    var text = File.ReadAllText(storageFile);
                    gameState = JsonConvert.DeserializeObject<GameState>(text);
                }
                catch
                {
                    // Any read or parse failure is swallowed and reported as None, so the caller
                    // can load from another source; a breadcrumb is also recorded for error
                    // analytics.
                    Log.Debug("Local game state corrupted, falling back to sbs");
                    ErrorAnalyticsService.AddBreadcrumb("local game state corrupted, falling back to sbs");
                    gameState = null;
                }
            }

            Log.Debug("Local game state {0}", gameState);
            // This also yields None when the file parses to null, for example a file holding the
            // JSON literal null.
            yield return gameState != null
                ? OptionalResult.Some(gameState)
                : OptionalResult.None;
        }

        public IEnumerator<bool> SaveGameState(GameState gameState)
        {
            var success = SaveGameStateSync(gameState);
            yield return success;
        }

        public IEnumerator<bool> ResetUser()
        {
            yield return ResetSync();
        }

        private bool SaveGameStateSync(GameState gameState)
        {
            try
            {
                Log.Info("Save game state locally");
                var data = JsonConvert.SerializeObject(gameState);
                // WriteAllText replaces any previous file whole, and any exception from
                // serialising or writing becomes a false result.
                File.WriteAllText(storageFile, data);
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Could not save game state locally at: {0} \n{1}", storageFile, e);
                return false;
            }
        }

        private bool ResetSync()
        {
            try
            {
                // File.Delete does not throw when the file is absent, so resetting a user with no
                // saved state still yields true.
                File.Delete(storageFile);
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Could not clear local game state: {0}", e);
                return false;
            }
        }

        private string GetCachePath()
        {
            // The folder is created on demand, so Init can build a path inside it even on first
            // launch.
            var path = Application.persistentDataPath + "/Assets/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }
    }
}
