/*
 * Classifies the device as a tablet when its screen diagonal, in inches worked out from pixel size
 * and DPI, is at least 6.8.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class DeviceUtils
    {
        private const float TabletSizeThreshold = 6.8f;
        
        public static bool IsTablet()
        {
            int width = Screen.width;
            int height = Screen.height;
            float dpi = Screen.dpi;
            // Unity reports 0 when the DPI is unknown; that case counts as a tablet and also
            // avoids dividing by zero.
            if (dpi == 0) 
            {
                return true;
            }
                
            // Example: 1080 by 1920 pixels at 400 DPI gives a diagonal of about 2203 pixels, or
            // 5.5 inches, so the device is not a tablet.
            float diag = Mathf.Sqrt(width * width + height * height);
            float inches = diag / dpi;
            return inches >= TabletSizeThreshold;
        }
    }
}
