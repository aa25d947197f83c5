// Shared by the SDK stand-ins: runs their answers on the next frame of the Unity stand-in's player loop, as the
// real SDKs answer later from their native side.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace SdkStandIn
{
    internal static class NextFrame
    {
        private static readonly List<Action> Queued = new List<Action>();

        public static void Post(Action action)
        {
            Queued.Add(action);
            Player.Frame -= Run;
            Player.Frame += Run;
        }

        private static void Run()
        {
            var due = Queued.ToArray();
            Queued.Clear();
            foreach (var action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
