/*
 * Data read from the JSON of WebGL video ad callbacks. The request response carries availability
 * and ad-blocker flags, and the show response carries success and availability flags.
 */
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class WebGLVideoAdRequestResponse
    {
        [JsonProperty("available")]
        public bool IsAvailable;

        [JsonProperty("adblocker")]
        public bool IsAdBlockerActive;
    }

    public class WebGLVideoAdShowResponse
    {
        [JsonProperty("success")]
        public bool IsSuccess;

        [JsonProperty("available")]
        public bool IsAvailable;
    }
}
