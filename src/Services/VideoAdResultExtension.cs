/*
 * Maps a VideoAdResult to the string sent as the tracking user action. Success becomes End,
 * Cancelled becomes Cancel and Timeout keeps its name.
 */
namespace Alsanor.Adv5.Services
{
    public static class VideoAdResultExtension
    {
        public static string ToTrackingValue(this VideoAdResult result)
        {
            switch (result)
            {
                case VideoAdResult.Success:
                    return TrackingValues.VideoAds.End;
                case VideoAdResult.Cancelled:
                    return TrackingValues.VideoAds.Cancel;
                case VideoAdResult.Timeout:
                    return TrackingValues.VideoAds.Timeout;
                // Failure, NotNeeded and any value not listed above are tracked as Fail.
                default:
                    return TrackingValues.VideoAds.Fail;
            }
        }
    }
}
