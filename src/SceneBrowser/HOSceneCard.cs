/*
 * HO scene card view: star bar, two scene number labels and clue slots.
 */
using TMPro;

namespace Alsanor.Adv5.SceneBrowser
{
    public class HOSceneCard : SceneCard
    {
        public SceneBrowserStarBarView StarBar;
        public TextMeshProUGUI SceneNumber;
        public TextMeshProUGUI SceneNumberLocked;
        public SceneBrowserClueView[] Clues;
    }
}
