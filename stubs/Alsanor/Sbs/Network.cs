// Replacement for the maker's SBS client networking (Alsanor.Services.Core.Network, .Core.Network.Unity,
// .Core.Exceptions): requests go over the stand-in network (UnityEngine.StandIn.Network), where the in-process SBS
// backend answers its own host; any other host fails as a network error would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Alsanor.Foundation.Json;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.StandIn;
using UnityEngine.StandIn;

namespace Alsanor.Services.Core.Network
{
    public enum HttpMethod
    {
        GET,
        POST
    }

    public class SbsRequest
    {
        public HttpMethod Method = HttpMethod.GET;
        public string Protocol;
        public string Host;
        public string Path = "/";
        public string Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public UserContext UserContext;
        public bool UseSignature;
        public bool SendAsBytes;
        public int TimeoutInSeconds = 10;
    }

    public class SbsResponse
    {
        public HttpStatusCode StatusCode;
        public string BodyString;

        public bool HasError()
        {
            return (int)StatusCode >= 400;
        }

        public JSONNode ParseBody()
        {
            return JSON.Deserialize(BodyString);
        }

        public T ParseBody<T>()
        {
            return JSON.Deserialize<T>(BodyString);
        }
    }

    public interface ISbsNetworking
    {
        IEnumerator<SbsResponse> Send(SbsRequest request);
    }

    public static class HttpStatusCodeExtensions
    {
        public static bool Is(this HttpStatusCode statusCode, int code)
        {
            return (int)statusCode == code;
        }
    }
}

namespace Alsanor.Services.Core.Network.Unity
{
    public class SbsNetworkingUnityWebRequest : ISbsNetworking
    {
        public readonly string GameId;

        // The request cache is kept for the callers that pass one; answers here are never cached.
        public SbsNetworkingUnityWebRequest(string gameId, object requestCache = null)
        {
            GameId = gameId;
        }

        // Answers on a later frame; a request nothing answers fails with SbsNetworkingRequestFailedException.
        public IEnumerator<SbsResponse> Send(SbsRequest request)
        {
            return new Routine<SbsResponse>(Run(request));
        }

        private IEnumerator Run(SbsRequest request)
        {
            yield return null;
            var url = (request.Protocol ?? "https") + "://" + (string.IsNullOrEmpty(request.Host) ? SbsServer.Host : request.Host)
                + request.Path;
            var body = request.Body == null ? null : Encoding.UTF8.GetBytes(request.Body);
            var answer = UnityEngine.StandIn.Network.Send(url, request.Method.ToString(), body);
            if (answer == null)
            {
                throw new SbsNetworkingRequestFailedException("no answer from " + url);
            }
            yield return new SbsResponse
            {
                StatusCode = (HttpStatusCode)answer.Status,
                BodyString = answer.Body == null ? string.Empty : Encoding.UTF8.GetString(answer.Body)
            };
        }
    }
}

namespace Alsanor.Services.Core.Exceptions
{
    public class SbsNetworkingRequestFailedException : Exception
    {
        public SbsNetworkingRequestFailedException(string message)
            : base(message)
        {
        }
    }
}
