using UnityEngine;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
    public static class AwaitConstants
    {
        public static WaitForSeconds WaitTenthSecond = new WaitForSeconds(0.1f);
        public static WaitForSeconds WaitQuaterSecond = new WaitForSeconds(0.25f);
        public static WaitForSeconds WaitHalfSecond = new WaitForSeconds(0.5f);
        public static WaitForSeconds WaitThreeQuarterSecond = new WaitForSeconds(0.75f);
        public static WaitForSeconds WaitOneSecond = new WaitForSeconds(1f);
        public static WaitForSeconds WaitOneAndHalfSecond = new WaitForSeconds(1.5f);
        public static WaitForSeconds WaitTwoSeconds = new WaitForSeconds(2f);
        public static WaitForSeconds WaitThreeSeconds = new WaitForSeconds(3f);
        public static WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
    }
}
