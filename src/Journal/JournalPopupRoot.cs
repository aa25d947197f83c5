/*
 * Scene references for the journal popup, which JournalPopupController hands to its
 * sub-controllers. They cover the title text, the description, clues, photos, book, navigation and
 * dialogue loader views, and the two cover texts rewritten on each chapter change.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Journal
{
    public class JournalPopupRoot : FullScreenPopupSceneRoot<JournalPopupRoot, JournalPopupController>
    {
        public TMPro.TextMeshProUGUI JournalText;

        public JournalDescriptionView JournalDescription;

        public JournalCluesView JournalClues;

        public JournalPhotosView JournalPhotos;

        public JournalBookView JournalBook;

        public JournalNavigationView JournalNavigationView;

        public JournalDialogueLoaderView JournalDialogueLoader;

        [Header("Journal Cover Texts")]
        public TMPro.TextMeshProUGUI CoverChapter;

        public TMPro.TextMeshProUGUI CoverTitle;
    }
}
