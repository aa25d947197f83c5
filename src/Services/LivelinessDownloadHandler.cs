/*
 * Collects a download's bytes in memory and records the real time of construction and of each
 * received chunk, so callers can measure how long no data has arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Alsanor.Adv5.Services
{
    public class LivelinessDownloadHandler : DownloadHandlerScript
    {
        public LivelinessDownloadHandler()
        {
            // Starting the clock here gives a request that never receives data a time to measure
            // from.
            LastResponseTime = Time.realtimeSinceStartup;
        }

        private readonly List<byte> received = new List<byte>();

        public float LastResponseTime { get; private set; }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            LastResponseTime = Time.realtimeSinceStartup;
            // Only the first dataLength bytes hold this chunk.
            received.AddRange(new ArraySegment<byte>(data, 0, dataLength));
            return base.ReceiveData(data, dataLength);
        }

        protected override byte[] GetData()
        {
            // Each call builds a new array from everything received so far.
            return received.ToArray();
        }
    }
}
