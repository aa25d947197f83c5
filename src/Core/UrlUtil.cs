/*
 * Opens a URL by passing it unchanged to Application.OpenURL.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class UrlUtil
    {
        public static void OpenWindow(string url)
        {
            Application.OpenURL(url);
        }
    }
}
