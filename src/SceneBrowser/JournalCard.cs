/*
 * Journal card view with chapter number and chapter title labels.
 */
using TMPro;

namespace Alsanor.Adv5.SceneBrowser
{
    public class JournalCard : SceneBrowserCard
    {
        public TextMeshProUGUI ChapterText;
        public TextMeshProUGUI ChapterTitleText;
    }
}
