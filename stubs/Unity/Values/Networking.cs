// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, download/upload handlers): there is no network here;
// a request is handed to UnityEngine.StandIn.Network.Send on a later frame and fails as a network error when nothing
// answers it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private readonly MemoryStream received = new MemoryStream();

        public bool isDone { get; private set; }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return received.ToArray(); }

        protected virtual string GetText()
        {
            var bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength)
        {
            received.Write(data, 0, dataLength);
            return true;
        }

        protected virtual void CompleteContent()
        {
        }

        public virtual void Dispose() { received.Dispose(); }

        // The whole body arrives at once; false when the handler refused the data.
        public bool Deliver(byte[] body)
        {
            var accepted = body == null || body.Length == 0 || ReceiveData(body, body.Length);
            CompleteContent();
            isDone = true;
            return accepted;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerScript : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }


        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> responseHeaders;
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() : this(null, "GET")
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, "HEAD"); }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = Put(uri, Encoding.UTF8.GetBytes(postData ?? ""));
            request.method = "POST";
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public string GetResponseHeader(string name)
        {
            string value = null;
            responseHeaders?.TryGetValue(name, out value);
            return value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.finish = Perform;
            Player.Queue(operation);
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            if (isDone) return;
            Finish(Result.ConnectionError, 0, "Request aborted");
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        private void Perform()
        {
            if (isDone) return;
            var response = Network.Send(url, method, uploadHandler?.data);
            if (response == null)
            {
                Finish(Result.ConnectionError, 0, "Cannot connect to destination host");
                return;
            }
            responseHeaders = response.Headers;
            var body = method == "HEAD" ? null : response.Body;
            if (downloadHandler != null && !downloadHandler.Deliver(body))
            {
                Finish(Result.DataProcessingError, response.Status, "Download handler refused the data");
                return;
            }
            if (response.Status >= 400) Finish(Result.ProtocolError, response.Status, "HTTP/1.1 " + response.Status + " " + (HttpStatusCode)(int)response.Status);
            else Finish(Result.Success, response.Status, null);
        }

        private void Finish(Result outcome, long code, string message)
        {
            result = outcome;
            responseCode = code;
            error = message;
            isDone = true;
        }
    }
}
