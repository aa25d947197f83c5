/*
 * A MonoBehaviour that receives WebGL video ad callbacks as JSON strings, deserialises them and
 * completes the waits passed to Init. CreateServiceProxy finds or creates a single GameObject with
 * a fixed name that survives scene loads, so callers can address it by that name. Init must run
 * before any callback arrives, because both handlers use the stored waits. Dispose resets both
 * waits.
 */
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class WebGLVideoAdsProxy : MonoBehaviour, System.IDisposable
    {
        public const string ProxyGameObjectName = "VideoAdsServiceProxy";

        private readonly Log Log = NLog.Log.Logger<WebGLVideoAdsProxy>();

        private WaitForCompletion<WebGLVideoAdRequestResponse> waitForInit;
        private WaitForCompletion<WebGLVideoAdShowResponse> waitForDisplay;

        public static WebGLVideoAdsProxy CreateServiceProxy()
        {
            GameObject service = GameObject.Find(ProxyGameObjectName);
            // An existing object with this name is reused, and GetComponent returns null if it
            // lacks this component.
            if (service == null)
            {
                service = new GameObject(ProxyGameObjectName);
                service.AddComponent<DontDestroyOnLoad>();
                return service.AddComponent<WebGLVideoAdsProxy>();
            }
            else
            {
                return service.GetComponent<WebGLVideoAdsProxy>();
            }
        }

        public void Init(WaitForCompletion<WebGLVideoAdRequestResponse> waitForInit, WaitForCompletion<WebGLVideoAdShowResponse> waitForDisplay)
        {
            this.waitForInit = waitForInit;
            this.waitForDisplay = waitForDisplay;
        }

        public void Dispose()
        {
            // Both waits are reset; Init must have supplied them first.
            waitForInit.Reset();
            waitForDisplay.Reset();
        }

        public void OnRequestCallback(string json)
        {
            var data = JSON.Deserialize<WebGLVideoAdRequestResponse>(json);

            Log.Debug("OnRequestCallback: {0}", data.IsAvailable);

            // Request responses complete waitForInit, and show responses below complete
            // waitForDisplay.
            waitForInit.Complete(data);
        }


        public void OnShowCallback(string json)
        {
            var data = JSON.Deserialize<WebGLVideoAdShowResponse>(json);

            Log.Debug("OnShowCallback: {0}, {1}", data.IsSuccess, data.IsAvailable);

            waitForDisplay.Complete(data);
        }
    }
}
