/*
 * Downloads the character mood sprites used by a chapter's dialogue and keeps them for lookup by
 * speaker-mood name. DownloadCharacters gets every character and mood pair in the current chapter
 * from the dialogue config and awaits one DownloadCharacterMood per pair. Each download loads the
 * mood bundle, tries the idle bundle if that fails, and stores the bundle's first sprite.
 * LoadCharacterSprite(string) can only find a sprite after its download has completed.
 */
using System.Collections;
using System.Collections.Generic;

using Alsanor.Adv5.Adventure;

using UnityEngine;

using NLog;

using Alsanor.Coroutines;

using Alsanor.Services.AssetBundleManager;

using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureCharacterDownloader
    {
        private readonly Log Log = Log.Logger<AdventureCharacterDownloader>();

        [Inject]
        public AdventureController AdventureController { get; set; }

        [Inject]
        public AssetBundleService AssetBundleService { get; set; }

        [Inject]
        public DialogueConfigService AdventureSceneLineConfigService { get; set; }

        [Inject]
        public CharacterConfigService CharacterConfigService { get; set; }

        /// <summary>
        /// Keyed by AssetBundleConstants.GetSpeakerMoodName of the character id and the requested
        /// mood. A value can be null when its bundle held no sprites.
        /// </summary>
        private Dictionary<string, Sprite> characterMoodSpritesByName = new Dictionary<string, Sprite>();

        public IEnumerator DownloadCharacters(DownloadMonitor downloadMonitor = null)
        {
            var characterMoods = AdventureSceneLineConfigService.GetAllAdventureSceneCharacterMoodsInChapter(AdventureController.sceneConfig.ChapterId);

            // Each pair's Key is passed as the character name and its Value as the mood. The
            // optional monitor is passed to every bundle load.
            return Coroutines.Coroutines.StartAllAndAwait(characterMoods, characterMood => DownloadCharacterMood(characterMood.Key, characterMood.Value, downloadMonitor));
        }

        public Sprite LoadCharacterSprite(string spriteName)
        {
            if (characterMoodSpritesByName.ContainsKey(spriteName))
            {
                return characterMoodSpritesByName[spriteName];
            }

            // A miss, including a lookup made before the downloads finish, logs a warning and
            // returns null.
            Log.Warn("Could not find downloaded character mood sprite with name: {0}", spriteName);
            return null;
        }


        private IEnumerator DownloadCharacterMood(string characterName, string mood, DownloadMonitor monitor)
        {
            var character = CharacterConfigService.GetConfigByName(characterName);
            var characterId = character.Id;
            var bundleName = GetCharacterBundleName(characterId, mood);

            // If the mood bundle fails, the first handler loads the idle bundle instead. If that
            // also fails, the second handler yields a null bundle, which OnComplete skips, so
            // nothing is stored.
            return AssetBundleService.LoadAssetBundle(bundleName, monitor)
                    .Catch(exception =>
                    {
                        var fallbackName = GetCharacterBundleName(characterId, "idle");

                        Log.Warn("No asset bundle found for: {0}, falling back to: {1}", bundleName, fallbackName);
                        return AssetBundleService.LoadAssetBundle(fallbackName, monitor);
                    })
                    .Catch(exception =>
                    {
                        Log.Warn("No asset bundle found for: {0}", bundleName);
                        return (AssetBundle)null;
                    })
                    .OnComplete(bundle =>
                    {
                        if (bundle != null)
                        {
                            // The key uses the requested mood even when the idle fallback was
                            // loaded, so a lookup of that mood returns the idle sprite.
                            AddCharacterSpriteToDictionary(AssetBundleConstants.GetSpeakerMoodName(characterId, mood), bundle);
                        }
                    });
        }

        private string GetCharacterBundleName(string characterId, string mood)
        {
            return string.Format(AssetBundleConstants.CharacterAdventureBundlePathFormat, characterId, mood) + ".hd";
        }


        private void AddCharacterSpriteToDictionary(string characterMood, AssetBundle bundle)
        {
            Sprite characterSprite = LoadCharacterSprite(bundle);

            // Dictionary.Add throws on a repeated speaker-mood name, so each pair may be
            // downloaded only once per instance.
            characterMoodSpritesByName.Add(characterMood, characterSprite);
        }


        private Sprite LoadCharacterSprite(AssetBundle bundle)
        {
            var sprites = bundle.LoadAllAssets<Sprite>();
            if(sprites.IsNullOrEmpty())
            {
                Log.Warn("Asset bundle [{0}] was empty!", bundle.name);
                return null;
            }
            return sprites[0];
        }
    }
}
