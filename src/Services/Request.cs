/*
 * Wraps a UnityWebRequest in an enumerator that fails on silence rather than on total duration.
 * The attached LivelinessDownloadHandler stamps the time of the last received data, and Send
 * aborts once more than timeout seconds have passed since then. Errors are raised as
 * WwwErrorException, and on success the finished request is yielded as the last value.
 */
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Services
{
    public class Request
    {
        private readonly int timeout;
        private readonly UnityWebRequest request;
        
        private LivelinessDownloadHandler handler;

        public Request(string url, RequestMethod method = RequestMethod.GET, int timeout = 5)
        {
            this.timeout = timeout;
            // The handler's clock starts here, not in Send, so time between construction and
            // enumeration counts against the first timeout.
            request = CreateRequest(url, method);
        }

        /// <summary>
        /// Because this is an iterator, the request is sent only when enumeration starts; one null
        /// is yielded per frame while waiting.
        /// </summary>
        public IEnumerator<UnityWebRequest> Send()
        {
            request.Send();
            while (!request.isDone)
            {
                if (!AssertLiveliness())
                {
                    request.Abort();
                    // This is reported as RequestTimeout, whatever state the server was in.
                    throw new WwwErrorException(HttpStatusCode.RequestTimeout, request.error, request.url);
                }
                yield return null;
            }

            if (!string.IsNullOrEmpty(request.error))
            {
                // The Unity response code is cast to HttpStatusCode, so a code with no named
                // member passes through as a bare number.
                throw new WwwErrorException((HttpStatusCode) request.responseCode, request.error, request.url);
            }

            yield return request;
        }

        private UnityWebRequest CreateRequest(string url, RequestMethod method)
        {
            handler = new LivelinessDownloadHandler();
            
            var request = new UnityWebRequest(url, method.ToString())
            {
                disposeDownloadHandlerOnDispose = true,
                downloadHandler = handler
            };
            return request;
        }

        private bool AssertLiveliness()
        {
            var currentTime = Time.realtimeSinceStartup;
            // For example, with timeout 5 and the last data at 10.0 s, the check at 15.2 s finds
            // 5.2 > 5 and aborts; at exactly 15.0 the request still counts as alive.
            if (currentTime - handler.LastResponseTime > timeout)
            {
                return false;
            }
            return true;
        }
    }
}
