/*
 * Invokes a delegate with zero, one or two arguments only when it is not null, so an optional
 * callback or an event field with no subscribers can be fired without a null check at each call
 * site.
 */
using System;

namespace Alsanor.Adv5.Core
{
    public static class ActionExtension
    {
        public static void SafeInvoke(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }
        
        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }
        
        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }
    }
}
