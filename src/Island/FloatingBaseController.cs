/*
 * Base for floating UI controllers, mapping an item size to a vertical offset; for example, size 3
 * gives (0, 300, 0).
 */
using System;
using NLog;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class FloatingBaseController : IDisposable
    {
        readonly Log Log = NLog.Log.Logger<FloatingBaseController>();

        /// <summary>
        /// Sizes 1 to 5 give 100 units of Y per size step; size 6 maps to zero.
        /// </summary>
        readonly Dictionary<int, Vector3> SizeToOffsetMap = new Dictionary<int, Vector3>()
        {
            { 1, new Vector3(0f, 100f, 0f) },
            { 2, new Vector3(0f, 200f, 0f) },
            { 3, new Vector3(0f, 300f, 0f) },
            { 4, new Vector3(0f, 400f, 0f) },
            { 5, new Vector3(0f, 500f, 0f) },
            { 6, new Vector3(0f, 0f, 0f) },
        };

        public Vector3 GetItemOffsetForSize(int size)
        {
            // The assert rejects sizes of 0 or less; sizes above 6 pass it but are not in the map.
            Assert.That(size > 0, "Size must be bigger than 0");

            Vector3 result = Vector3.zero;
            // On a miss, TryGetValue leaves result at default, which is Vector3.zero, so unmapped
            // sizes log a warning and return zero.
            if(!SizeToOffsetMap.TryGetValue(size, out result))
            {
                Log.Warn(string.Format("No offset defined for size {0}. Using Vector3.zero!", size));
            }

            return result;
        }

        public void Dispose()
        {
        }
    }
}
