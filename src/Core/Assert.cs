	/*
	 * Runtime checks that depend on the environment. That throws AssertException on a false
	 * condition, but only when AppEnvironment reports CI. A static flag is set by StartWrite and
	 * cleared by FinishWrite, and InWriteMode logs an error when it is called outside that window.
	 */
	using UnityEngine;
using System;
using NLog;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Core
{
    public static class Assert {
        public static void That(bool condition, string message) {
            // Outside CI the method returns before testing the condition, so a false condition
            // passes silently there.
            if (AppEnvironment.GetCurrent() != AppEnvironment.CI)
            {
                return;
            }
            if (!condition) {
                throw new AssertException (message);
            }
        }
        
        /// <summary>
        /// Shared by every caller, so StartWrite and FinishWrite must bracket the code that calls
        /// InWriteMode.
        /// </summary>
        private static bool _inWriteMode = false;
        
        public static void StartWrite()
        {
            _inWriteMode = true;
        }

        public static void FinishWrite()
        {
            _inWriteMode = false;
        }

        public static void InWriteMode()
        {
            // Only logs; execution carries on even when the flag is off.
            if (!_inWriteMode)
            {
                var log = Log.Logger<object> ();
                log.Error("Not in WriteMode");
            }
        }
    }

    public class AssertException : Exception
    {
        public AssertException(string message) : base(message)
        {
            
        }
    }
}
