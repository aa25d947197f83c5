/*
 * Stores the name assigned to each of the five dialogue slots in Unity-serialized private fields
 * behind read-only properties, and GetValue maps a DialoguePosition to the matching field.
 */
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    [System.Serializable]
    public class DialogueCharactersConfig
    {
        /// <summary>
        /// The fields start as null, so a slot that was never set reads as null rather than empty.
        /// </summary>
        [SerializeField]
        private string left = null;
        public string Left { get { return left; } }

        [SerializeField]
        private string left_center = null;
        public string LeftCenter { get { return left_center; } }

        [SerializeField]
        private string clue = null;
        public string Clue { get { return clue; } }

        [SerializeField]
        private string right_center = null;
        public string RightCenter { get { return right_center; } }

        [SerializeField]
        private string right = null;
        public string Right { get { return right; } }
    }

    public static class DialogueCharactersConfigExtensions
    {
        /// <summary>
        /// A DialoguePosition value outside the five handled cases returns an empty string, but a
        /// handled slot that was never set still returns null.
        /// </summary>
        public static string GetValue(this DialogueCharactersConfig config, DialoguePosition position)
        {
            switch (position)
            {
                case DialoguePosition.Left:
                    return config.Left;
                case DialoguePosition.LeftCenter:
                    return config.LeftCenter;
                case DialoguePosition.Clue:
                    return config.Clue;
                case DialoguePosition.RightCenter:
                    return config.RightCenter;
                case DialoguePosition.Right:
                    return config.Right;
                default:
                    return string.Empty;
            }
        }
    }
}
