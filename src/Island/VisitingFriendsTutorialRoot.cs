// The visiting-friends tutorial overlay: a speech bubble and a full-screen touch area to go on.
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class VisitingFriendsTutorialRoot : SceneRoot<VisitingFriendsTutorialRoot, VisitingFriendsTutorialController>
    {
        public PointerListener TouchListener;
        public SpeechBubbleView SpeechBubble;
        public RectTransform Content;
    }

    public static class VisitingFriendsTutorialConstants
    {
        // The shrub the tutorial friend sends to the player's island, and where it is put (or the nearest free space).
        public const string ShrubIsoItemId = "700";
        public static readonly IntVector DefaultShrubPosition = new IntVector(48, 48);
    }
}
