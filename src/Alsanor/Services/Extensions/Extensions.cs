// The game's small helpers of Alsanor.Services.Extensions: null checks (also called as AssertExtensions.IsNotNull(x))
// and calling a callback that may be missing.
using System;

namespace Alsanor.Services.Extensions
{
    public static class AssertExtensions
    {
        public static bool IsNotNull(this object value)
        {
            return value != null;
        }
    }

    public static class FuncExtensions
    {
        // The callback's result, or default when there is no callback.
        public static R SafeInvoke<T, R>(this Func<T, R> func, T arg)
        {
            return func != null ? func(arg) : default(R);
        }
    }
}
