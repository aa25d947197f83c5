/*
 * A download handler that records Time.realtimeSinceStartup when it is created and again whenever
 * a chunk of data arrives, so a caller can measure how long the connection has been silent and
 * abort a stalled request.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Alsanor.Adv5.Services
{
    public class LivelinessDownloadHandler : DownloadHandlerScript
    {
        public LivelinessDownloadHandler()
        {
            LastResponseTime = Time.realtimeSinceStartup;
        }

        public float LastResponseTime { get; private set; }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            LastResponseTime = Time.realtimeSinceStartup;
            return base.ReceiveData(data, dataLength);
        }
    }
}
