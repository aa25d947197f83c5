// Replacement for the maker's SBS authentication (Alsanor.Services.Authentication, Alsanor.Services.Api): the device
// keeps its credentials (user id, device id) in a file of the data folder; the first authentication registers a new
// user with the in-process backend, the next starts come back as the same user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Alsanor.Services.Api;
using Alsanor.Services.StandIn;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace Alsanor.Services.Api
{
    public class SbsCredentials
    {
        public string user_id { get; set; }
        public string device_id { get; set; }
    }
}

namespace Alsanor.Services.Authentication
{
    public class UserContext
    {
        public string user_id;
        public string device_id;
    }

    public class SbsCredentialsStorage
    {
        private static string FilePath
        {
            get { return Path.Combine(SbsServer.Folder, "credentials.json"); }
        }

        public void SaveCredentials(SbsCredentials credentials)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(new SbsCredentials { user_id = credentials.user_id, device_id = credentials.device_id }));
        }

        public SbsCredentials LoadCredentials()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<SbsCredentials>(File.ReadAllText(FilePath)) : null;
        }

        public void ClearCredentials()
        {
            File.Delete(FilePath);
        }
    }

    public class SbsAuthentication
    {
        public readonly SbsCredentialsStorage CredentialsStorage = new SbsCredentialsStorage();

        // The context of the stored credentials; null while the device has none.
        public UserContext GetUserContext()
        {
            var credentials = CredentialsStorage.LoadCredentials();
            return credentials == null ? null : new UserContext { user_id = credentials.user_id, device_id = credentials.device_id };
        }

        // Completes on a later frame with true once the device holds the credentials of a user of the backend.
        public IEnumerator<bool> Authenticate(int timeoutInSeconds)
        {
            return new Routine<bool>(Run());
        }

        private IEnumerator Run()
        {
            SBS.EnsureInitialized();
            yield return null;
            var credentials = CredentialsStorage.LoadCredentials();
            if (credentials == null || string.IsNullOrEmpty(credentials.user_id))
            {
                CredentialsStorage.SaveCredentials(SbsServer.RegisterUser(credentials?.device_id));
            }
            yield return true;
        }

        // The next authentication registers a new user.
        public void Logout()
        {
            CredentialsStorage.ClearCredentials();
        }
    }
}
