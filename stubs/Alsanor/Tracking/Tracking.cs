// Replacement for the maker's tracking client (Alsanor.Tracking, .Parameters, .Api), which sends events to the
// maker's tracking server: here events are kept in memory (the latest 1000), with the base, session and provider
// parameters added, and written to the console. A session starts at Init ("pgr", once onSessionStart agrees) and
// ends when the application quits ("send"). The host object runs the wait for the session start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Tracking.Api;
using Alsanor.Tracking.Parameters;
using UnityEngine;

namespace Alsanor.Tracking.Parameters
{
    public interface IParameterProvider
    {
        void AddParametersTo(Dictionary<string, object> data);
    }

    public interface IPrepareParameterProvider : IParameterProvider, IDisposable
    {
        void Prepare(Dictionary<string, object> data);
    }

    // There is no advertising id on this player.
    public static class AndroidAdId
    {
        public static string adId
        {
            get { return string.Empty; }
        }
    }

    // The parameters of every event: device, users, A/B test groups and time.
    public class BaseParameters : IParameterProvider
    {
        public void AddParametersTo(Dictionary<string, object> data)
        {
            data["mid"] = Tracking.Id;
            data["s"] = Tracking.sbsUserId ?? string.Empty;
            data["fb"] = Tracking.facebookUserId ?? string.Empty;
            data["ab"] = Tracking.abTestGroups ?? string.Empty;
            data["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }

    // The parameters of the running session: its id and its age in seconds.
    public class SessionTracker : IParameterProvider
    {
        private string sessionId;
        private DateTime started;

        public void Start()
        {
            sessionId = Guid.NewGuid().ToString("N");
            started = DateTime.UtcNow;
        }

        public void AddParametersTo(Dictionary<string, object> data)
        {
            data["sid"] = sessionId ?? string.Empty;
            data["sd"] = (int)(DateTime.UtcNow - started).TotalSeconds;
        }
    }
}

namespace Alsanor.Tracking.Api
{
    public class TrackingEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters;
    }
}

namespace Alsanor.Tracking
{
    public static class Tracking
    {
        private const int Kept = 1000;
        private static readonly List<IParameterProvider> providers = new List<IParameterProvider>();

        public static readonly List<TrackingEvent> Events = new List<TrackingEvent>();
        public static readonly BaseParameters baseParameters = new BaseParameters();
        public static readonly SessionTracker sessionTracker = new SessionTracker();

        public static string sbsUserId;
        public static string facebookUserId;
        public static string abTestGroups;

        // May add to the session start's parameters; answers whether the session start can be sent yet.
        public static Func<Dictionary<string, object>, bool> onSessionStart;
        public static Action<Dictionary<string, object>> onSessionEnd;

        public static bool IsInitialized { get; private set; }

        // The tracking id of this device.
        public static string Id
        {
            get { return DeviceInfo.DeviceId.uniqueIdentifier; }
        }

        public static void Init(string url, MonoBehaviour host)
        {
            IsInitialized = true;
            Console.WriteLine("[Tracking] initialized; events stay in memory (no server {0} here)", url);
            sessionTracker.Start();
            host.StartCoroutine(StartSession());
            Application.quitting -= EndSession;
            Application.quitting += EndSession;
        }

        public static void AddParameterProvider(IParameterProvider provider)
        {
            providers.Add(provider);
        }

        public static void RemoveParameterProvider(IParameterProvider provider)
        {
            providers.Remove(provider);
        }

        // The event's own data win over the base, session and provider parameters.
        public static void Track(string name, Dictionary<string, object> data)
        {
            var parameters = new Dictionary<string, object>();
            baseParameters.AddParametersTo(parameters);
            sessionTracker.AddParametersTo(parameters);
            foreach (var provider in providers.ToList())
            {
                provider.AddParametersTo(parameters);
            }

            foreach (var pair in data ?? new Dictionary<string, object>())
            {
                parameters[pair.Key] = pair.Value;
            }

            Events.Add(new TrackingEvent { Name = name, Parameters = parameters });
            if (Events.Count > Kept)
            {
                Events.RemoveRange(0, Events.Count - Kept);
            }

            Console.WriteLine("[Tracking] {0} {1}", name, string.Join(", ", (data ?? parameters).Select(pair => pair.Key + "=" + pair.Value)));
        }

        // Asks onSessionStart each frame until it agrees.
        private static IEnumerator StartSession()
        {
            var data = new Dictionary<string, object>();
            while (onSessionStart == null || !onSessionStart(data))
            {
                data = new Dictionary<string, object>();
                yield return null;
            }

            Track("pgr", data);
        }

        private static void EndSession()
        {
            var data = new Dictionary<string, object>();
            onSessionEnd?.Invoke(data);
            Track("send", data);
        }
    }
}
