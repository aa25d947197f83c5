/*
 * Loads a Spine character from its asset bundle and creates one hidden instance per requested mood
 * under a container. It shows them with slide-and-fade transitions. Init starts the load and
 * stores its future. ShowImmediate, TransitionIn, TransitionOut and SwitchMood each cancel the
 * current transition and wait on that future before acting, so they may be called after Init but
 * before loading completes. Facing sets both the horizontal flip and the side transitions slide
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using DG.Tweening;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Shared
{
    public class UICharacterController : IDisposable
    {
        // Standard fade duration (in seconds)
        private const float FadeDuration = 0.3f;
        private const string DefaultMood = "idle";
        [Inject]  public AssetBundleService AssetBundleService { private get; set; }

        /// <summary>
        /// Instances keyed by mood, at most one per mood, because extraction is skipped for moods
        /// already present.
        /// </summary>
        private readonly Dictionary<string, GameObject> characters = new Dictionary<string, GameObject> ();
        private string currentMood = DefaultMood;
        
        private Transform characterContainer;
        private Future<bool> loadingFuture;
        private Sequence transitionSequence;
        private Future transitionFuture;
        /// <summary>
        /// Stored by SetupCharacter; used as the x scale sign and to choose the side transitions
        /// slide from and to.
        /// </summary>
        private int facing;
        
        public Future<bool> Init(Transform characterContainer, 
            string characterId, 
            List<string> moods, 
            int facing, 
            float scale,
            LayerConstants layer,
            int sortingOrder)
        {
            this.characterContainer = characterContainer;
            // The container children and the dictionary are cleared together, which keeps them in
            // step when Init is repeated.
            this.characterContainer.transform.RemoveChildren();
            characters.Clear();
        
            loadingFuture = DownloadCharacter(characterId)
                .ContinueWith(assetBundle =>
                {
                    foreach (string mood in moods)
                    {
                        if (!characters.ContainsKey(mood))
                        {
                            // A mood with no matching prefab stays absent rather than raising an
                            // error, and SetupCharacter then skips it.
                            ExtractCharacterPrefab(assetBundle, characterId, mood);
                        }
                    }
                })
                .ContinueWith( () => 
                {
                    foreach (string mood in moods)
                    {
                        SetupCharacter(mood, facing, scale, layer, sortingOrder);
                    }
                })
                .ContinueWith (
                    () => 
                    {
                        return true;
                    })
                .Catch(
                    exception =>
                    {
                        // An exception anywhere in the chain gives the future a result of false
                        // instead of true.
                        return false;
                    })
                .Start();
            
            return loadingFuture;
        }
        
        public Future<bool> Init(Transform characterContainer, 
            string characterId, 
            string mood, 
            int facing, 
            float scale,
            LayerConstants layer,
            int sortingOrder)
        {
            this.characterContainer = characterContainer;
            // Sets the mood used by ShowImmediate and by transitions; the list overload keeps
            // whatever currentMood was before.
            currentMood = mood;
            loadingFuture = Init(characterContainer, 
                characterId,
                new List<string> { mood }, 
                facing,
                scale,
                layer,
                sortingOrder);

            return loadingFuture;
        }
        
        public void Dispose()
        {
            loadingFuture.SafeDispose();
            DisposeTransitionSequence();
        }

        public void ShowImmediate()
        {
            DisposeTransitionSequence();
            transitionFuture = loadingFuture.Await().ContinueWith (() => 
            {
                // Uses the indexer, so this throws if the current mood was not loaded.
                characters[currentMood].SetActive (true);
            }).Start();
        }

        /// <summary>
        /// An empty mood keeps the current one; the default duration is FadeDuration.
        /// </summary>
        public void TransitionIn(float distance = 100f, float duration = FadeDuration, string mood = "") 
        {
            DisposeTransitionSequence();
            transitionFuture = loadingFuture.Await().ContinueWith (() => 
            {
                FadeIn (distance, duration, mood);
            }).Start();
        }
        
        /// <summary>
        /// The fade-out defaults to 0.2 seconds, shorter than the fade-in's default.
        /// </summary>
        public void TransitionOut(float distance = 100f, float duration = 0.2f, string mood = "")
        {
            DisposeTransitionSequence();
            transitionFuture = loadingFuture.Await().ContinueWith (() => 
            {
                FadeOut (distance, duration, mood);
            }).Start();
        }

        private void FadeIn(float distance, float duration, string mood)
        {
            if (!mood.IsNullOrEmpty()) 
            {
                currentMood = mood;
            }

            if (characters.TryGetValue (currentMood, out GameObject character))
            {
                character.SetActive(true);
                
                // The character starts on the side opposite facing and slides to x 0. For example,
                // distance 100 with facing 1 starts at x -100.
                float startX = distance * facing * -1;
                transitionSequence = DOTween.Sequence();
                character.transform.localPosition = new Vector3(startX, character.transform.localPosition.y, character.transform.localPosition.z);
                transitionSequence.Append (character.transform.DOLocalMoveX (0, duration));
                transitionSequence.Join (CreateCharacterFadeTween(0, 1, duration));
                transitionSequence.Play();
            }
        }
        
        private void FadeOut(float distance, float duration, string mood)
        {
            if (!mood.IsNullOrEmpty()) 
            {
                currentMood = mood;
            }

            if (characters.TryGetValue (currentMood, out GameObject character))
            {
                // The character slides back out to the side it entered from, so facing -1 with
                // distance 100 ends at x 100. The object is deactivated when the sequence
                // completes.
                float endX = distance * facing * -1;
                transitionSequence = DOTween.Sequence();
                character.transform.localPosition = new Vector3(0, character.transform.localPosition.y, character.transform.localPosition.z);
                transitionSequence.Append (character.transform.DOLocalMoveX (endX, duration));
                transitionSequence.Join (CreateCharacterFadeTween(1, 0, duration));
                transitionSequence.OnComplete(() => 
                {
                    character.SetActive(false);
                });
                transitionSequence.Play();
            }
        }
        
        private IEnumerator<AssetBundle> DownloadCharacter(string characterId)
        {
            return AssetBundleService.LoadAssetBundle(string.Format (AssetBundleConstants.CharacterBundlePathFormat, characterId));
        }
        
        private void ExtractCharacterPrefab(AssetBundle assetBundle, string characterId, string mood)
        {
            // Prefabs are matched by the mood derived from their name. The first match is used,
            // and only that mood is added.
            var characterPrefabs = assetBundle.LoadAllAssets<GameObject>();
            foreach (GameObject characterPrefab in characterPrefabs)
            {
                if (mood == AssetBundleConstants.GetMoodFromCharacterMood(characterPrefab.name, characterId))
                {
                    GameObject characterBundle = GameObject.Instantiate (characterPrefab);
                    characterBundle.transform.SetParent (characterContainer);
                    characterBundle.transform.localPosition = Vector3.zero;

                    var skeletonAnimationComponent = characterBundle.GetComponent<SkeletonAnimation>();
                    skeletonAnimationComponent.loop = true;
                    // Loops the skeleton's first animation; First throws if the skeleton data has
                    // no animations.
                    skeletonAnimationComponent.AnimationName = skeletonAnimationComponent.skeleton.Data.Animations.First().Name;
                    
                    characterBundle.ReplaceSpineSkeletonShader();

                    characters.Add (mood, characterBundle);
                    characterBundle.SetActive (false);
                    break;
                }
            }
        }
        
        private void SetupCharacter(string mood, int facing, float scale, LayerConstants layer, int sortingOrder)
        {
            if (characters.TryGetValue (mood, out GameObject character))
            {
                this.facing = facing;
                // A negative facing mirrors the character, and scale multiplies all three axes.
                // For example, facing -1 with scale 0.5 gives (-0.5, 0.5, 0.5).
                character.transform.localScale = new Vector3 (facing, 1, 1) * scale;
                character.layer = layer.ToInt();
                character.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
            }
        }

        private Tween CreateCharacterFadeTween(float startAlpha, float endAlpha, float duration) 
        {
            // Always fades the current mood's skeleton, so currentMood must be set first. The
            // alpha is set to the start value at once, so the tween never starts from a leftover
            // alpha.
            var skeleton = characters[currentMood].GetComponent<SkeletonAnimation>().skeleton;
            skeleton.a = startAlpha;
            return DOTween.To(() => skeleton.a, value => skeleton.a = value, endAlpha, duration);                
        }

        private void DisposeTransitionSequence() {
            // Stops both a pending wait on loading and a running tween, so a new transition does
            // not race an old one. Without this, a fade-out's completion could hide the object
            // after a fade-in had started.
            transitionFuture.SafeDispose();
            transitionSequence?.Kill();
        }

        public void SwitchMood(string newMood)
        {
            // This is compared before loading completes, so asking for the mood already current
            // does nothing.
            if (newMood == currentMood) {
                return;
            }
            
            DisposeTransitionSequence();
            transitionFuture = loadingFuture.Await().ContinueWith(() => {
                // Hides the old mood and shows the new one at x 0 with no tween. Both moods must
                // have loaded, or the indexer throws.
                characters[currentMood].gameObject.SetActive(false);
                currentMood = newMood;

                GameObject character = characters[currentMood];
                character.gameObject.SetActive(true);
                character.gameObject.transform.localPosition = new Vector3(0, character.transform.localPosition.y, character.transform.localPosition.z);
            }).Start();
        }
    }
}
