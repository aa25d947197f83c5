/*
 * Shared base for friends list card controllers, binding card state to card view.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public abstract class FriendsListCardController : CellViewController<FriendsListCardState, FriendsListCardView>
    {
    }
}
