// The game's helper for disposing what may be missing (Alsanor.Adv5.Core).
using System;

namespace Alsanor.Adv5.Core
{
    public static class DisposableExtension
    {
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
