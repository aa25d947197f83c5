// Stand-in plumbing: runs an action at the start of the next frame of the stand-in player loop
// (as an async operation, so it finishes on a later frame than the one that asked).
using System;

namespace UnityEngine.StandIn
{
    public static class Later
    {
        public static void Do(Action action)
        {
            var operation = new AsyncOperation();
            operation.finish = action;
            Player.Queue(operation);
        }
    }
}
