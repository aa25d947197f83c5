// Replacement for the maker's SBS key-value store client (Alsanor.Services.KeyValueStore, Alsanor.Services.Core.Data):
// buckets of the in-process backend, one JSON file each; a write made against a version older than the backend's
// goes through the caller's merge handler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Alsanor.Services.Core.Data;
using Alsanor.Services.StandIn;
using UnityEngine.StandIn;

namespace Alsanor.Services.Core.Data
{
    public interface ISbsData
    {
        string Data { get; }
    }

    public class SbsData : ISbsData
    {
        public string Data { get; set; }
        public int Version { get; set; }
        public int FormatVersion { get; set; }
    }
}

namespace Alsanor.Services.KeyValueStore
{
    public class SbsReadResult
    {
        public ISbsData Data;

        // A bucket holding an empty document ("{}", as a user reset writes it) holds no data.
        public bool IsEmpty()
        {
            return Data == null || Data.Data == "{}";
        }
    }

    public class SbsWriteResult
    {
        public bool Success;
    }

    public class SbsKeyValueStore
    {
        // The backend's version of each bucket of the own user as last read or written here.
        private readonly Dictionary<string, int> knownVersions = new Dictionary<string, int>();

        public IEnumerator<SbsReadResult> ReadFromBucket(string bucket, string userId, int timeOutInSeconds)
        {
            return new Routine<SbsReadResult>(Read(bucket, userId));
        }

        // The write goes out when it is asked for, as the client's request would: the backend has it even when no frame
        // follows (the app pausing to quit); its answer (or failure) comes on a later frame.
        public IEnumerator<SbsWriteResult> WriteJsonToBucket(string bucket, string json, int formatVersion,
            Func<ISbsData, ISbsData, ISbsData> mergeConflictHandler)
        {
            ExceptionDispatchInfo failure = null;
            try
            {
                Write(bucket, json, formatVersion, mergeConflictHandler);
            }
            catch (Exception e)
            {
                failure = ExceptionDispatchInfo.Capture(e);
            }
            return new Routine<SbsWriteResult>(Answer(failure));
        }

        private IEnumerator Read(string bucket, string userId)
        {
            yield return null;
            var data = SbsServer.ReadBucket(userId, bucket);
            if (userId == OwnUserId()) knownVersions[Key(userId, bucket)] = data == null ? 0 : data.Version;
            yield return new SbsReadResult { Data = data };
        }

        private void Write(string bucket, string json, int formatVersion, Func<ISbsData, ISbsData, ISbsData> merge)
        {
            var userId = OwnUserId();
            if (userId == null) throw new InvalidOperationException("not authenticated with SBS");
            var key = Key(userId, bucket);
            knownVersions.TryGetValue(key, out var known);
            var server = SbsServer.ReadBucket(userId, bucket);
            ISbsData mine = new SbsData { Data = json, Version = known, FormatVersion = formatVersion };
            if (server != null && server.Version != known)
            {
                mine = merge(mine, server);
            }
            var version = (server == null ? 0 : server.Version) + 1;
            SbsServer.WriteBucket(userId, bucket, new SbsData { Data = mine.Data, Version = version, FormatVersion = formatVersion });
            knownVersions[key] = version;
        }

        private static IEnumerator Answer(ExceptionDispatchInfo failure)
        {
            yield return null;
            failure?.Throw();
            yield return new SbsWriteResult { Success = true };
        }

        private static string OwnUserId()
        {
            return SBS.Authentication.GetUserContext()?.user_id;
        }

        private static string Key(string userId, string bucket)
        {
            return userId + "/" + bucket;
        }
    }
}
