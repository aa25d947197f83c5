/*
 * Test scene that downloads every configured character's bundle, collects all character prefabs,
 * and shows them one at a time with their first Spine animation looping. A single download monitor
 * is created before the downloads and shared by every load. When all loads finish, the first
 * prefab is displayed, the swap button is hooked up and the loading screen is hidden. Only then
 * does base.Init run. Each button press replaces the shown instance with the next prefab.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Dialogues
{
    public class DialogueTestController : SceneController<DialogueTestController, DialogueTestRoot>
    {
        [Inject]
        public AssetBundleService AssetBundleService { get; set; }
        [Inject]
        public LoadingController LoadingController { get; set; }
        [Inject]
        public CharacterConfigService CharacterConfigService { get; set; }
        [Inject]
        public DialogueSession DialogueSession { get; set; }

        /// <summary>
        /// Prefabs from all bundles in completion order; each extraction resets the index to 0.
        /// </summary>
        private List<GameObject> characterPrefabs = new List<GameObject>();
        private int characterPrefabIndex = 0;
        /// <summary>
        /// Built from every config's bundle name and passed to each load, so progress is
        /// accumulated across all of them.
        /// </summary>
        private AccumulatedDownloadMonitor downloadMonitor;

        public override IEnumerator Init()
        {
            CreateDownloadMonitor();

            return Coroutines.Coroutines.ContinueWith(
                Coroutines.Coroutines.OnComplete(
                    Coroutines.Coroutines.StartAllAndAwait(CharacterConfigService.Configs, (config) =>
                    {
                        return Download(config.Id);
                    }),
                    () =>
                    {
                        DisplayNextCharacter();
                        SceneRoot.SwapCharacterButton.onClick.AddListener(OnSwapCharacterButton);
                        // Started without being awaited; any error is caught instead of
                        // propagated.
                        CoroutinesExtension.StartAndCatch(LoadingController.Hide());
                    }),
                () =>
                {
                    return base.Init();
                }
            );
        }

        private void CreateDownloadMonitor()
        {
            var assetbundleNames = CharacterConfigService.Configs.Select(CharacterConfigExtensions.AssetBundleName);
            downloadMonitor = AssetBundleService.CreateDownloadMonitor(assetbundleNames);
        }

        private IEnumerator Download(string characterName)
        {
            var assetBundlePath = string.Format(AssetBundleConstants.CharacterBundlePathFormat, characterName);
            return Coroutines.Coroutines.ContinueWith(AssetBundleService.LoadAssetBundle(assetBundlePath, downloadMonitor), (bundle) =>
            {
                return ExtractPrefabs(bundle);
            });
        }
        
        private IEnumerator ExtractPrefabs(AssetBundle assetBundle)
        {
            characterPrefabs.AddRange(assetBundle.LoadAllAssets<GameObject>());
            characterPrefabIndex = 0;
            return Coroutines.Coroutines.Empty();
        }

        private void DisplayNextCharacter()
        {
            characterPrefabIndex++;

            // Past the last prefab the whole test scene is deactivated.
            if (characterPrefabIndex >= characterPrefabs.Count)
            {
                SceneRoot.gameObject.SetActive(false);
            }
            else
            {
                // Clears the container so only one character instance is shown at a time.
                SceneRoot.CharacterContainer.transform.RemoveChildren();
                var prefab = characterPrefabs[characterPrefabIndex];
                var instance = Object.Instantiate(prefab);
                instance.transform.SetParent(SceneRoot.CharacterContainer, true);
                // Parenting keeps the world position, then this fixed local offset places the
                // instance in the container's own space.
                instance.transform.localPosition = new Vector3(0, -11, 0);
                
                var skeletonAnimation = instance.GetComponent<SkeletonAnimation>();
                skeletonAnimation.loop = true;
                // Uses the first animation in the skeleton data, so a skeleton with no animations
                // would make First throw.
                skeletonAnimation.AnimationName = skeletonAnimation.skeleton.Data.Animations.First().Name;

                SceneRoot.AnimationNameText.text = skeletonAnimation.AnimationName;
            }
        }

        private void OnSwapCharacterButton()
        {
            DisplayNextCharacter();
        }
    }
}
