// Replacement for the maker's Alsanor.DeviceInfo: the device's unique id, made once and kept in the data folder
// (device_id.txt), so it stays the same from one start to the next.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace Alsanor.DeviceInfo
{
    public static class DeviceId
    {
        public static string uniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Folders.Persistent, "device_id.txt");
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }

                return File.ReadAllText(path).Trim();
            }
        }
    }
}
