/*
 * Data for one friends list row: a social user's profile, or the Facebook connect card, which has
 * a null user.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class FriendsListCardState
    {
        public ISocialUser SocialUser;
        public bool IsFacebookConnectCard;

        public FriendsListCardState(ISocialUser socialUser, bool isFacebookConnectCard)
        {
            SocialUser = socialUser;
            IsFacebookConnectCard = isFacebookConnectCard;
        }
    }
}
