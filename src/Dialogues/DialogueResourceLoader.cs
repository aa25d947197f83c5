/*
 * Loads everything a dialogue needs from asset bundles: line sets parsed from JSON text assets,
 * custom background sprites, and one DialogueCharacterController per character that the lines
 * mention. Calls must come in order: Init sets the parent transform, SetLines adds lines,
 * DownloadCharacters preloads each character's bundle, and ExtractCharacters builds the
 * controllers. A preload that fails is recorded in missingAssets and replaced by the fallback
 * character's bundle. ExtractCharacters then sends those ids to the fallback as well. Lookups use
 * the characters dictionary and fall back to the fallback config's controller, and Reset disposes
 * the controllers and clears all shared state for the next dialogue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Dialogues
{
    public class DialogueResourceLoader
    {
        private readonly Log Log = Log.Logger<DialogueResourceLoader>();

        [Inject]
        public CharacterConfigService CharacterConfigService { private get; set; }
        [Inject]
        public AssetBundleService AssetBundleService { private get; set; }
        
        /// <summary>
        /// Parent transform passed to every new controller; Init must set it before
        /// ExtractCharacters creates any.
        /// </summary>
        private Transform container;
        /// <summary>
        /// Keyed by character id and filled only during extraction, so lookups before
        /// ExtractCharacters finds nothing and falls to the fallback path.
        /// </summary>
        private Dictionary<string, DialogueCharacterController> characters = new Dictionary<string, DialogueCharacterController>();
        /// <summary>
        /// Ids whose bundle preload failed; ExtractCharacters reads this, so DownloadCharacters
        /// must have completed first.
        /// </summary>
        private List<string> missingAssets = new List<string>();
        /// <summary>
        /// Accumulates across SetLines calls; both the character id list and the required moods are
        /// derived from it.
        /// </summary>
        private List<DialogueLineConfig> dialogueLines = new List<DialogueLineConfig>();

        public void Init(Transform container)
        {
            this.container = container;
        }

        public void Reset()
        {
            // Each controller is disposed before the dictionary is cleared. Clearing missingAssets
            // lets a later dialogue retry bundles that failed before.
            foreach (var character in characters)
            {
                character.Value.Dispose();
            }
            characters.Clear();
            dialogueLines.Clear();
            missingAssets.Clear();
        }

        public IEnumerator DownloadCharacters()
        {
            // Starts one preload per distinct character id and awaits them all; each failure is
            // caught inside PreloadCharacter rather than ending the batch.
            return Coroutines.Coroutines.StartAllAndAwait(GetCharacterIds(), PreloadCharacter);
        }

        public IEnumerator<List<DialogueLineConfig>> DownloadDialogueSet(string bundleName, string assetName)
        {
            Log.Debug("start dialogue set downloads");
            // Once the bundle is loaded, the named text asset is passed through Wrap and
            // deserialised by JsonUtility as a DeserialisedList, whose Items become the
            // coroutine's result.
            return Coroutines.Coroutines.ContinueWith(AssetBundleService.LoadAssetBundle(bundleName), (bundle) =>
            {
                Log.Debug("finish dialogue set downloads");
                var textAsset = bundle.LoadAsset<TextAsset>(assetName);
                var wrappedJson = textAsset.text.Wrap();
                var deserialisedJsonList = UnityEngine.JsonUtility.FromJson<DeserialisedList<DialogueLineConfig>>(wrappedJson);
                return deserialisedJsonList.Items;
            });
        }

        public IEnumerator<Sprite[]> DownloadCustomBackgrounds(string bundleName)
        {
            // Any exception while loading is replaced by a one-element array holding a new Sprite,
            // so callers receive an array rather than an error.
            return Coroutines.Coroutines.Catch(Coroutines.Coroutines.ContinueWith(AssetBundleService.LoadAssetBundle(bundleName), (bundle) =>
            {
                return bundle.LoadAllAssets<Sprite>();
            }), (exception) =>
            {
                return new Sprite[] { new Sprite() };
            });
        }

        public IEnumerator ExtractCharacters()
        {
            Log.Debug("start character downloads");
            return Coroutines.Coroutines.OnComplete(Coroutines.Coroutines.StartAllAndAwait(GetCharacterIds(), (character) =>
            {
                // A character whose preload failed is redirected to the fallback id. Reassigning
                // the parameter changes both the bundle path and the id that
                // ExtractCharacterPrefabs files the prefabs under.
                if (missingAssets.Contains(character)) {
                    Log.Warn("Missing asset bundle for character: " + character + ". Will skip extraction!");
                    character = CharacterConfigService.FallbackConfig().Id;
                }
                
                var assetBundlePath = string.Format(AssetBundleConstants.CharacterBundlePathFormat, character);
                Log.Debug("start character download: {0}", assetBundlePath);
                return Coroutines.Coroutines.ContinueWith(AssetBundleService.LoadAssetBundle(assetBundlePath), (bundle) =>
                {
                    // Several redirected characters may each extract the fallback bundle;
                    // CreateCharacterIfNeeded and AddMoodIfNeeded keep that from creating
                    // duplicates.
                    return ExtractCharacterPrefabs(bundle, character);
                });
            }), () => { Log.Debug("finish character downloads"); });
        }

        public void SetLines(IEnumerable<DialogueLineConfig> lines)
        {
            // Appends rather than replaces, so lines from earlier calls stay until Reset.
            dialogueLines.AddRange(lines);
        }

        public DialogueCharacterController GetDialogueCharacterController(string characterId)
        {
            // Unknown ids, including those sent to the fallback during extraction, resolve to the
            // fallback controller, which throws if that too was never loaded.
            if (characters.TryGetValue(characterId, out var controller))
            {
                return controller;
            }
            return GetFallbackCharacterController();
        }

        public string GetCharacterAtPosition(DialoguePosition position)
        {
            // Returns the id of the first active controller at the position, or null when none
            // matches, because the default KeyValuePair has a null key.
            return characters.FirstOrDefault(controller => controller.Value.Position == position && controller.Value.IsActive()).Key;
        }

        public IEnumerable<DialogueCharacterController> GetAllLoadedCharacters()
        {
            return characters.Values;
        }

        private DialogueCharacterController GetFallbackCharacterController()
        {
            var fallbackId = CharacterConfigService.FallbackConfig().Id;
            if (!characters.ContainsKey(fallbackId))
            {
                throw new Exception("Fallback character asset bundle not found!");
            }

            return characters[fallbackId];
        }

        private IEnumerable<string> GetCharacterIds()
        {
            // Names are gathered from every line's speaker and characters, deduplicated, filtered
            // to character names, mapped through their configs to ids, and empty ids are dropped.
            return dialogueLines.SelectMany(line => line.GetSpeakerAndAllCharacters()).Distinct()
                .Where(DialogueConfigService.IsCharacterName)
                .Select((name) => CharacterConfigService.GetConfigByName(name))
                .Select(cfg => cfg.Id)
                .Where(id => !string.IsNullOrEmpty(id));
        }

        private IEnumerator PreloadCharacter(string character)
        {
            var assetBundlePath = string.Format(AssetBundleConstants.CharacterBundlePathFormat, character);
            // On failure the id is recorded in missingAssets and the fallback character's bundle
            // is preloaded instead, so extraction later finds a bundle to load.
            return Coroutines.Coroutines.Catch(AssetBundleService.PreloadAssetBundle(assetBundlePath), _ =>
            {
                Log.Warn("Failed to load asset bundle for character: " + character + ". Loading fallback...");
                missingAssets.Add(character);
                return AssetBundleService.PreloadAssetBundle(string.Format(AssetBundleConstants.CharacterBundlePathFormat, CharacterConfigService.FallbackConfig().Id));
            });
        }
        
        private IEnumerator ExtractCharacterPrefabs(AssetBundle assetBundle, string characterId)
        {
            Log.Debug("start character prefab extraction for: " + characterId);
            // For example, if the lines give this character only "happy", a bundle with happy, sad
            // and default prefabs yields controller moods happy and the default, and sad is
            // skipped.
            var requiredMoods = GetRequiredMoods(characterId);
            foreach (var prefab in assetBundle.LoadAllAssets<GameObject>())
            {
                var mood = AssetBundleConstants.GetMoodFromCharacterMood(prefab.name, characterId);
                if (!requiredMoods.Contains(mood))
                {
                    continue;
                }

                // The controller is created only once a prefab with a required mood is found, so a
                // bundle with no matching prefab leaves no entry.
                CreateCharacterIfNeeded(characterId);
                AddMoodIfNeeded(characterId, mood, prefab);
            }
            Log.Debug("finish character prefab extraction");
            return Coroutines.Coroutines.Empty();
        }

        private List<string> GetRequiredMoods(string characterId)
        {
            // Collects the mood each line gives this character by name and always appends the
            // default mood. Duplicates are harmless because the list is only used with Contains.
            var requiredMoods = dialogueLines
                .Select(line => line.GetMood(CharacterConfigService.GetConfigById(characterId).Name))
                .Where(result => result.HasValue)
                .Select(result => result.Value)
                .Append(DialogueConfigService.DefaultMood)
                .ToList();
            return requiredMoods;
        }

        private void CreateCharacterIfNeeded(string characterId)
        {
            if (!characters.ContainsKey(characterId))
            {
                characters[characterId] = new DialogueCharacterController(characterId, container);
            }
        }

        private void AddMoodIfNeeded(string characterId, string mood, GameObject prefab)
        {
            // Keeps the first prefab found for a mood when a character is extracted more than
            // once.
            if (!characters[characterId].HasMood(mood))
            {
                characters[characterId].AddMood(mood, prefab);
            }
        }
    }
}
