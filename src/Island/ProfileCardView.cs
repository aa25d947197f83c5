/*
 * Unity view for a friend's profile card, filled in by its controller. It has a portrait with a
 * default sprite, name, level and last-visit texts, a shrub image with an inactive sprite, and a
 * visit button with its own canvas group and active and inactive sprites.
 */
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ProfileCardView : FriendsListCardView
    {
        public Sprite DefaultProfileImage;
        public Sprite InactiveShrubImage;
        public Sprite InactiveButtonSprite;
        public Sprite ActiveButtonSprite;
        public Image ProfileImage;
        public TextMeshProUGUI PlayerName;
        public TextMeshProUGUI LastVisitTime;
        public TextMeshProUGUI PlayerLevel;
        public Button VisitButton;
        public CanvasGroup VisitButtonCanvasGroup;
        public Image VisitButtonImage;
        public TextMeshProUGUI VisitButtonText;
        public Image ShrubImage;

        public override CanvasGroup CanvasGroup => canvasGroup;
        public override HorizontalCellViewScaler Scaler => null;
    }
}
