/*
 * Builds a DOTween sequence that shows a chest sprite at a world position, punches its scale,
 * flies it to the drawer and plays the drawer's arrival animation. It destroys the chest object
 * when the sequence is done. Timings and easing come from the scene root's
 * SpawnChestAnimationData. A separate drawer animation is overlaid at an absolute time inside the
 * same sequence.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using static Alsanor.Adv5.Services.SceneChestConfig;

namespace Alsanor.Adv5.HiddenObject
{
    public class SpawnChestAnimation
    {
        private Vector2 origin;
        private ChestConfig chestConfig;

        public SpawnChestAnimation (ChestConfig config, Vector2 origin)
        {
            this.chestConfig = config;
            this.origin = origin;
        }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public HiddenObjectSceneController HiddenObjectSceneController { get; set; }

        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { get; set; }

        [Inject]
        public DrawerViewContoller DrawerViewContoller { get; set; }

        [Inject]
        public SceneEffectOverlayController SceneEffectOverlayController { get; set; }

        [Inject]
        public ChestsSpriteLibraryController ChestsSpriteLibraryController { private get; set; }

        public Tween CreateTween()
        {
            var data = HiddenObjectSceneController.SceneRoot.SpawnChestAnimationData;
            var targetPosition = DrawerViewContoller.GetWorldPosition();
            var chestObject = CreateChest(chestConfig, origin);

            var sequence = DOTween.Sequence();
            // The chest is created inactive and is only activated after StartDelay.
            sequence.AppendInterval(data.StartDelay);
            sequence.AppendCallback(() => chestObject.gameObject.SetActive(true));
            // Punches by localScale times InPunchScale, with one vibration and elasticity 0.25;
            // with the defaults the offset is 1.2 times the prefab scale over 0.2 s.
            sequence.Append(chestObject.transform.DOPunchScale(chestObject.transform.localScale * data.InPunchScale, data.InPunchScaleDuration, 1, 0.25f));
            // X and Y are tweened separately and joined so that each axis can use its own easing,
            // which curves the path when the two eases differ.
            sequence.Append(chestObject.transform.DOMoveX(targetPosition.x, data.MoveDuration).SetEase(data.MoveXEaseType));
            sequence.Join(chestObject.transform.DOMoveY(targetPosition.y, data.MoveDuration).SetEase(data.MoveYEaseType));
            sequence.Append(DrawerViewContoller.PlayChestArrival(data.OutScaleDuration));

            var drawerAnimationTween = InjectionFactory.Create<DrawerAnimation>(chestConfig, data.MoveDuration, data.DrawerIdleDuration).CreateTween();
            // Inserted at the absolute time StartDelay + InPunchScaleDuration, which is when the
            // move begins; with the defaults that is 0.2 + 0.2 = 0.4 s.
            sequence.Insert(data.StartDelay + data.InPunchScaleDuration, drawerAnimationTween);

            sequence.OnComplete(() =>
            {
                // DOTween calls OnComplete only when the sequence completes.
                UnityEngine.Object.Destroy(chestObject);
            });

            return sequence;
        }

        private GameObject CreateChest(ChestConfig config, Vector2 position)
        {
            var chestPrefab = HiddenObjectUIController.SceneRoot.ChestPrefab.gameObject;
            var chest = UnityEngine.Object.Instantiate(chestPrefab);

            // Copies the prefab's scale and places the chest at the given origin.
            chest.transform.localScale = chestPrefab.transform.localScale;
            chest.transform.position = position;
            chest.gameObject.SetActive(false);

            var spriteRenderer = chest.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = ChestsSpriteLibraryController.GetSprite(config);
            // Has the chest rendered by the effect overlay camera.
            SceneEffectOverlayController.RenderWithEffectOverlayCamera(chest);

            return chest;
        }
    }
}
