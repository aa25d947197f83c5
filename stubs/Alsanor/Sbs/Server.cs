// Stand-in for the maker's SBS backend, run in-process: users, key-value buckets, Facebook associations and validated
// payments are JSON files under <data folder>/sbs; it answers its own host on the stand-in network (ping, reads of
// buckets of several users, payment validation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alsanor.Services.Api;
using Alsanor.Services.Core.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace Alsanor.Services.StandIn
{
    public static class SbsServer
    {
        public const string Host = "api.sbs.example";

        public static string Folder
        {
            get { var folder = Path.Combine(Folders.Persistent, "sbs"); Directory.CreateDirectory(folder); return folder; }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Network.Register(Answer);
        }

        public static SbsCredentials RegisterUser(string deviceId)
        {
            return new SbsCredentials { user_id = Guid.NewGuid().ToString("N"), device_id = deviceId ?? Guid.NewGuid().ToString("N") };
        }

        private static string BucketPath(string userId, string bucket)
        {
            return Path.Combine(Folder, "kv", userId, bucket + ".json");
        }

        public static SbsData ReadBucket(string userId, string bucket)
        {
            var path = BucketPath(userId ?? string.Empty, bucket);
            // Accounts the backend holds before this player (the tutorial friend) are shipped under data/sbs/kv.
            if (!File.Exists(path)) path = Path.Combine(Folders.Shipped, "sbs", "kv", userId ?? string.Empty, bucket + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<SbsData>(File.ReadAllText(path)) : null;
        }

        public static void WriteBucket(string userId, string bucket, SbsData data)
        {
            var path = BucketPath(userId, bucket);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data));
        }

        public static bool HasData(string userId)
        {
            var folder = Path.Combine(Folder, "kv", userId);
            return Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any();
        }

        // Small JSON tables of the backend: Facebook user -> SBS user, validated transactions.
        public static Dictionary<string, string> LoadTable(string name)
        {
            var path = Path.Combine(Folder, name + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public static void SaveTable(string name, Dictionary<string, string> table)
        {
            File.WriteAllText(Path.Combine(Folder, name + ".json"), JsonConvert.SerializeObject(table));
        }

        private static NetworkResponse Answer(string url, string method, byte[] body)
        {
            var uri = new Uri(url);
            if (uri.Host != Host) return null;
            var path = uri.AbsolutePath.Trim('/');
            if (path == "ping") return Reply(200, new JObject());
            if (path.StartsWith("payments/validate/") && method == "POST")
            {
                var error = CheckPayment(JToken.Parse(Encoding.UTF8.GetString(body)));
                return error == null ? Reply(200, new JObject()) : Reply(400, new JObject { ["error"] = error });
            }
            if (method == "GET" && path.Length > 0 && !path.Contains('/')) return Reply(200, ReadBuckets(path, uri.Query));
            return Reply(404, new JObject { ["error"] = "not_found" });
        }

        // A payment is valid when its request names a transaction the billing stand-in delivered, once.
        private static string CheckPayment(JToken request)
        {
            var transaction = Strings(request).FirstOrDefault(UnityEngine.Purchasing.StandInBilling.Delivered);
            if (transaction == null) return "invalid_receipt";
            var validated = LoadTable("payments");
            if (validated.ContainsKey(transaction)) return "transaction_id_already_validated";
            validated[transaction] = DateTime.UtcNow.ToString("o");
            SaveTable("payments", validated);
            return null;
        }

        // Every string in the request, looking into strings that hold JSON too (receipts carry JSON as text).
        private static IEnumerable<string> Strings(JToken token)
        {
            if (token.Type != JTokenType.String) return token.Children().SelectMany(Strings);
            var text = (string)token;
            JToken inner = null;
            if (text.TrimStart().StartsWith("{") || text.TrimStart().StartsWith("[")) try { inner = JToken.Parse(text); } catch (JsonException) { }
            return inner == null ? new[] { text } : new[] { text }.Concat(Strings(inner));
        }

        // {bucket: [{user_id, fb_id, <bucket but its last letter>: {data: <stored document>}}]} for the users asked for by
        // SBS or Facebook id (the callers read "profil" of bucket "profile", the first 12 letters of "z_chapter_001").
        private static JObject ReadBuckets(string bucket, string query)
        {
            var args = query.TrimStart('?').Split('&').Select(a => a.Split('=')).Where(a => a.Length == 2)
                .Select(a => (Uri.UnescapeDataString(a[0]), Uri.UnescapeDataString(a[1]))).ToList();
            var facebook = LoadTable("facebook");
            var users = args.Where(a => a.Item1 == "sbs_ids[]").Select(a => a.Item2)
                .Concat(args.Where(a => a.Item1 == "fb_ids[]" && facebook.ContainsKey(a.Item2)).Select(a => facebook[a.Item2]));
            var items = new JArray();
            foreach (var user in users.Where(u => u.Length > 0).Distinct())
            {
                var data = ReadBucket(user, bucket);
                if (data == null) continue;
                items.Add(new JObject
                {
                    ["user_id"] = user,
                    ["fb_id"] = facebook.FirstOrDefault(p => p.Value == user).Key,
                    [bucket.Substring(0, bucket.Length - 1)] = new JObject { ["data"] = JToken.Parse(data.Data) }
                });
            }
            return new JObject { [bucket] = items };
        }

        private static NetworkResponse Reply(int status, JObject body)
        {
            var response = new NetworkResponse { Status = status, Body = Encoding.UTF8.GetBytes(body.ToString(Formatting.None)) };
            response.Headers["X-SBS-DATE"] = DateTime.UtcNow.ToString("R");
            return response;
        }
    }

}
