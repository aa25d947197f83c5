/*
 * Makes no native request: it always logs that fact and returns false.
 */
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public static class IOSReviewRequest
    {
        public static bool RequestReview()
        {
            Debug.Log("Native iOS review request wasn't performed due to incompatible platform.");
            return false;
        }
    }
}
