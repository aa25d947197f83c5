/*
 * Boolean-result startup command whose Execute returns false in every case.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Start
{
    [UsedImplicitly]
    public class TryToVisitAdminToolsFriendCommand : IResultCommand<bool>
    {
        private readonly Log Log = NLog.Log.Logger<TryToVisitAdminToolsFriendCommand>();

        [Inject] public InjectionFactory InjectionFactory { private get; set; }

        [Inject] public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        [Inject] public BlurController BlurController { private get; set; }

        [Inject] public LoadingController LoadingController { private get; set; }

        [Inject] public SceneLoader SceneLoader { private get; set; }

        [UsedImplicitly]
        public bool Execute()
        {
            return false;
        }

        private static string GetAdminToolResponse()
        {
            // A fixed empty JSON object; deserialising it into AdminToolReponse with Newtonsoft
            // would leave UserIdToVisit null.
            return "{}";
        }

        // ReSharper disable once ClassNeverInstantiated.Local
        private class AdminToolReponse
        {
            /// <summary>
            /// Newtonsoft maps the JSON key "UserId" to this field.
            /// </summary>
            [JsonProperty("UserId")]
            // ReSharper disable once NotAccessedField.Local
            // ReSharper disable once UnassignedField.Local
            public string UserIdToVisit;
        }
    }
}
