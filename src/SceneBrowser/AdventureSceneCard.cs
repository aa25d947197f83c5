/*
 * Adventure scene card view: header and unlock labels plus the two header colors.
 */
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.SceneBrowser
{
    public class AdventureSceneCard : SceneCard
    {
        public TextMeshProUGUI Header;
        public TextMeshProUGUI UnlockedText;
        public Color Regular;
        public Color Inactive;
    }
}
