/*
 * Indexes dialogue lines by chapter and text key, and answers lookups and filtered queries for
 * hidden-object scenes and the adventure scene. DialogueConfigService.Init creates the index,
 * AddDialogueSet fills or merges one chapter's lines, and GetLine and the query methods read them
 * back. When a chapter or key is unknown, these methods log a warning and return a default line or
 * an empty result. DialogueLineConfig holds one serialized line, and its extensions work out which
 * character, mood and clue sit at each screen slot. DialoguePositionExtensions turns a slot into a
 * screen x position, a facing sign and a sorting order.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;


namespace Alsanor.Adv5.Services
{
    public class DialogueConfigService
    {
        public static string DefaultCharacter = "june";
        public static string DefaultMood = "idle";

        public static string CaptionId = "CAPTION";
        public static string AnswerId = "ANSWER";
        public static string QuestionId = "QUESTION";
        public static string NoteId = "NOTE";

        private const string MissingChapterWarningText = "No dialogue chapter config found for: {0}";

        private readonly Log Log = Log.Logger<DialogueConfigService>();
        /// <summary>
        /// Maps a chapter or set id to a map from text key to line; it is null until Init runs.
        /// </summary>
        private Dictionary<string, Dictionary<string, DialogueLineConfig>> configs;

        /// <summary>
        /// Must run before any other instance member, and calling it again discards every set added
        /// so far.
        /// </summary>
        public void Init()
        {
            configs = new Dictionary<string, Dictionary<string, DialogueLineConfig>>();
        }

        public void AddDialogueSet(string setId, List<DialogueLineConfig> lines)
        {
            // Lines with a null or empty TextKey are dropped. If two lines in one list share a
            // key, ToDictionary throws an ArgumentException.
            var configsForSetId = lines
                .Where(line => !string.IsNullOrEmpty(line.TextKey))
                .ToDictionary(line => line.TextKey, line => line);

            // For a repeated set id, TryAdd keeps the line already stored under a key and only
            // adds new keys, so the set added first wins on conflicts.
            if (configs.ContainsKey(setId))
            {
                foreach (var c in configsForSetId)
                {
                    configs[setId].TryAdd(c.Key, c.Value);
                }
            }
            else
            {
                configs[setId] = configsForSetId;
            }
        }

        /// <summary>
        /// An unknown chapter or key yields a new line that carries only the text key, with the
        /// field defaults: speaker june, mood idle, type Before, scene 0, clue 0, and no positions
        /// or moods.
        /// </summary>
        public DialogueLineConfig GetLine(string chapter, string textKey)
        {
            if (!configs.ContainsKey(chapter))
            {
                Log.Warn(MissingChapterWarningText, chapter);
                return new DialogueLineConfig(textKey);
            }

            if (!configs[chapter].ContainsKey(textKey))
            {
                Log.Warn("Missing dialogue line for text key [{0}]", textKey);
                return new DialogueLineConfig(textKey);
            }

            return configs[chapter][textKey];
        }

        public IEnumerable<DialogueLineConfig> GetAllDialogueLinesInHO(SceneConfig config, int clueIndex)
        {
            var sceneNumber = config.GetSceneNumber();
            // clueIndex is zero-based while line Clue values are one-based. For example, clueIndex
            // 2 becomes 3 and keeps the lines in the same scene with Clue 3, 4 and above.
            var clue = clueIndex + 1;
            return GetAllDialogueLines(config.ChapterId)
                .Where(line => line.Scene == sceneNumber && line.Clue >= clue);
        }

        public IEnumerable<DialogueLineConfig> GetDialogueLinesInHO(string chapterId, int sceneNumber, int clue, DialogueType type)
        {
            return GetAllDialogueLines(chapterId)
                .Where(line => line.Type == type && line.Scene == sceneNumber && line.Clue == clue);
        }

        public IEnumerable<DialogueLineConfig> GetAllDialogueLinesInAdventure(SceneConfig config)
        {
            // Keeps only lines whose Scene is 6 and whose Clue is above 0, of any dialogue type.
            return GetAllDialogueLines(config.ChapterId)
                .Where(line => line.Scene == 6 && line.Clue > 0);
        }

        public IEnumerable<DialogueLineConfig> GetDialogueLinesInAdventure(SceneConfig config, DialogueType type)
        {
            return GetAllDialogueLinesInAdventure(config)
                .Where(line => line.Type == type);
        }

        public IEnumerable<DialogueLineConfig> GetAllDialogueLines(string chapter)
        {
            if (!configs.ContainsKey(chapter))
            {
                Log.Warn(MissingChapterWarningText, chapter);
                return new List<DialogueLineConfig>();
            }

            // ToList returns a new list, so callers can hold the result while later AddDialogueSet
            // calls change the chapter's map.
            return configs[chapter].Values.ToList();
        }

        public List<KeyValuePair<string, string>> GetAllAdventureSceneCharacterMoodsInChapter(string chapter)
        {
            if (!configs.ContainsKey(chapter))
            {
                Log.Warn(MissingChapterWarningText, chapter);
                return new List<KeyValuePair<string, string>>();
            }

            // Keeps clue-0 lines of the adventure scene whose speaker is a character rather than a
            // reserved id. Distinct compares speaker and mood pairs by value, so each speaker
            // appears once per distinct mood: lines (june, idle), (june, idle) and (june, happy)
            // give two entries.
            return configs[chapter]
                .Where(line => line.Value.Clue == 0 &&
                               line.Value.Scene == SceneConstants.AdventureSceneId &&
                               DialogueConfigService.IsCharacterName(line.Value.SpeakerName))
                .Select(line => new KeyValuePair<string, string>(line.Value.SpeakerName, line.Value.Mood))
                .Distinct().ToList();
        }

        /// <summary>
        /// Checks the name against the four reserved ids without regard to case, so both "caption"
        /// and "Caption" are rejected.
        /// </summary>
        public static bool IsCharacterName(string name)
        {
            return string.Compare(name, DialogueConfigService.NoteId, true) != 0 &&
                   string.Compare(name, DialogueConfigService.CaptionId, true) != 0 &&
                   string.Compare(name, DialogueConfigService.QuestionId, true) != 0 &&
                   string.Compare(name, DialogueConfigService.AnswerId, true) != 0;
        }
    }

    [System.Serializable]
    public class DialogueLineConfig
    {
        /// <summary>
        /// Lists the four character slots from left to right. Clue is left out so it is never
        /// treated as a character, and this order decides which slot wins in GetMood.
        /// </summary>
        public static readonly List<DialoguePosition> DialoguePositions = new List<DialoguePosition>
        {
            DialoguePosition.Left,
            DialoguePosition.LeftCenter,
            DialoguePosition.RightCenter,
            DialoguePosition.Right
        };

        [SerializeField]
        private int scene = 0;
        public int Scene { get { return scene; } }

        [SerializeField]
        private int clue = 0;
        public int Clue { get { return clue; } }

        /// <summary>
        /// Stored as a string and parsed on every read of Type, with DialogueType.Before passed as
        /// the fallback.
        /// </summary>
        [SerializeField]
        private string type = nameof(DialogueType.Before);
        public DialogueType Type { get { return EnumCache<DialogueType>.TryParse(type, DialogueType.Before); } }

        [SerializeField]
        private string speaker = DialogueConfigService.DefaultCharacter;
        public string SpeakerName { get { return speaker; } }

        [SerializeField]
        private string mood = DialogueConfigService.DefaultMood;
        public string Mood { get { return mood; } }

        [SerializeField]
        private string identifier = string.Empty;
        public string TextKey { get { return identifier; } }

        [SerializeField]
        private DialogueCharactersConfig positions = null;
        public DialogueCharactersConfig Positions { get { return positions; } }

        [SerializeField]
        private DialogueCharactersConfig moods = null;
        public DialogueCharactersConfig Moods { get { return moods; } }

        /// <summary>
        /// Keeps every field initializer value: speaker june, mood idle, type Before and an empty
        /// text key.
        /// </summary>
        public DialogueLineConfig()
        {}

        public DialogueLineConfig(string identifier)
        {
            this.identifier = identifier;
        }

        public DialogueLineConfig(string speaker, string identifier)
        {
            this.speaker = speaker;
            this.identifier = identifier;
        }
    }

    public static class DialogueLineConfigExtensions
    {
        public static string GetMoodAtPosition(this DialogueLineConfig config, DialoguePosition position)
        {
            // A line without a moods block yields an empty string for every slot.
            return config.Moods == null ? string.Empty : config.Moods.GetValue(position);
        }

        public static string GetObjectAtPosition(this DialogueLineConfig config, DialoguePosition position)
        {
            // A null Positions block and a null slot value both become an empty string, so callers
            // never receive null.
            if (config.Positions != null)
            {
                var objectAtPosition = config.Positions.GetValue(position);
                if (objectAtPosition != null)
                {
                    return objectAtPosition;
                }
            }

            return string.Empty;
        }

        public static List<string> GetSpeakerAndAllCharacters(this DialogueLineConfig config)
        {
            // Collects the occupied character slots in DialoguePositions order, then appends the
            // speaker. The speaker is not removed if already listed, so it can appear twice.
            var characters = DialogueLineConfig.DialoguePositions
                .Select(position => GetObjectAtPosition(config, position)).Where(obj => !obj.IsNullOrEmpty()).ToList();
            characters.Add(config.SpeakerName);
            return characters;
        }

        public static string GetClueName(this DialogueLineConfig config)
        {
            return GetObjectAtPosition(config, DialoguePosition.Clue);
        }

        /// <summary>
        /// Checks the slots in the order Left, LeftCenter, RightCenter, Right and returns the first
        /// one that holds the speaker. With no match it returns Left, the same result as a speaker
        /// placed on the left.
        /// </summary>
        public static DialoguePosition GetSpeakerPosition(this DialogueLineConfig config)
        {
            if (config.SpeakerName == config.GetObjectAtPosition(DialoguePosition.Left))
            {
                return DialoguePosition.Left;
            }
            if (config.SpeakerName == config.GetObjectAtPosition(DialoguePosition.LeftCenter))
            {
                return DialoguePosition.LeftCenter;
            }
            if (config.SpeakerName == config.GetObjectAtPosition(DialoguePosition.RightCenter))
            {
                return DialoguePosition.RightCenter;
            }
            if (config.SpeakerName == config.GetObjectAtPosition(DialoguePosition.Right))
            {
                return DialoguePosition.Right;
            }

            return DialoguePosition.Left;
        }

        public static bool IsCaption(this DialogueLineConfig config)
        {
            // Uses an exact, case-sensitive comparison, unlike IsCharacterName.
            return config.SpeakerName == DialogueConfigService.CaptionId;
        }

        public static OptionalResult<string> GetMood(this DialogueLineConfig config, string characterName)
        {
            // FirstOrDefault gives null when the character is in no character slot, but an empty
            // string when it is placed on a line without moods. That value is then wrapped by
            // OptionalResult.Create.
            return OptionalResult.Create(DialogueLineConfig.DialoguePositions
                .Where(pos => config.GetObjectAtPosition(pos) == characterName)
                .Select(pos => config.GetMoodAtPosition(pos)).FirstOrDefault());
        }
    }

    public static class DialoguePositionExtensions
    {
        /// <summary>
        /// Returns fractions of the current screen width. On a screen 1920 pixels wide, Left is
        /// 268.8, LeftCenter 480, Clue 960, RightCenter 1440 and Right 1651.2. Any other value
        /// gives 0.
        /// </summary>
        public static float GetX(this DialoguePosition position)
        {
            switch (position)
            {
                case DialoguePosition.Left:
                    return UnityEngine.Screen.width * 0.14f;
                case DialoguePosition.LeftCenter:
                    return UnityEngine.Screen.width * 0.25f;
                case DialoguePosition.Clue:
                    return UnityEngine.Screen.width * 0.50f;
                case DialoguePosition.RightCenter:
                    return UnityEngine.Screen.width * 0.75f;
                case DialoguePosition.Right:
                    return UnityEngine.Screen.width * 0.86f;
            }
            return 0.0f;
        }

        public static int GetFacing(this DialoguePosition position)
        {
            // The left-side slots give 1, while Clue and the right-side slots give -1.
            return position == DialoguePosition.Left || position == DialoguePosition.LeftCenter ? 1 : -1;
        }

        public static int GetSortingOrder(this DialoguePosition position)
        {
            // The outer slots get 1 and the inner and clue slots get 0, so characters in the outer
            // slots receive the higher order.
            if (position == DialoguePosition.Left || position == DialoguePosition.Right)
            {
                return 1;
            }
            return 0;
        }
    }
}
