/*
 * Limits, a version string and friend-request templates for social features. Being const, these
 * values are copied into calling code at compile time.
 */
namespace Alsanor.Adv5.Core
{
    public class SocialConstants
    {
        public const int FacebookLoginRemindersMax = 5;
        public const int FacebookFriendsPageRequestLimit = 50;
        public const int ImageCacheCapacity = 50;

        public const string MinVersionVersionFriends = "0.19.0";

        /// <summary>
        /// {1} is the page limit and {2} sets both the picture height and width. E.g. "me", 50, 128
        /// gives
        /// "/me/friends?limit=50&amp;fields=id,name,first_name,picture.height(128).width(128)". The
        /// paging string appends "&amp;after=" followed by its argument.
        /// </summary>
        public const string FacebookFetchFriendsRequest = "/{0}/friends?" +
                                                          "limit={1}&" +
                                                          "fields=id,name,first_name,picture.height({2}).width({2})";
        public const string FacebookPagingParamerer = "&after={0}";
        public const string VisitFriendsBoatId = "Boat";
        public const int AppearInFriendsListMinLevel = 2;

        public const int ProfilePictureSD = 128;
        public const int ProfilePictureHD = 150;
    }
}
