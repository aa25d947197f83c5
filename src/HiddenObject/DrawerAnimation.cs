/*
 * Builds a timeline for a drawer that shows a chest. The drawer opens with the chest hidden, after
 * showObjectDelay the chest sprite for the given config is set and shown, and after stayOpenTime
 * the drawer closes. The whole sequence lasts the two intervals combined, e.g. 0.5 + 1.5 = 2 s.
 */
using DG.Tweening;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject
{
    public class DrawerAnimation
    {
        [Inject]
        public DrawerViewContoller DrawerViewContoller { get; set; }

        [Inject]
        public ChestsSpriteLibraryController ChestsSpriteLibraryController { private get; set; }

        private bool showChest;
        private float showObjectDelay;
        private float stayOpenTime;
        private SceneChestConfig.ChestConfig chestConfig;

        /// <summary>
        /// Both intervals are in seconds and feed AppendInterval directly.
        /// </summary>
        public DrawerAnimation(SceneChestConfig.ChestConfig chestConfig, float showObjectDelay, float stayOpenTime)
        {
            this.chestConfig = chestConfig;
            this.showObjectDelay = showObjectDelay;
            this.stayOpenTime = stayOpenTime;
        }

        public Tween CreateTween()
        {
            var sequence = DOTween.Sequence();

            // Hiding the chest before opening means the drawer opens empty whatever the view
            // showed before.
            sequence.AppendCallback(() => {
                DrawerViewContoller.SetChestActive(false);
                DrawerViewContoller.SetOpen(true);
            });

            sequence.AppendInterval(showObjectDelay);

            sequence.AppendCallback(() => {
                // The sprite is set before activation so the chest never appears with an old
                // sprite.
                DrawerViewContoller.SetChestSprite(ChestsSpriteLibraryController.GetSprite(chestConfig));
                DrawerViewContoller.SetChestActive(true);
            });

            sequence.AppendInterval(stayOpenTime);

            // Only the drawer closes here; the chest stays active.
            sequence.AppendCallback(() => {
                DrawerViewContoller.SetOpen(false);
            });

            return sequence;
        }
    }
}
