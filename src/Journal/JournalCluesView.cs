/*
 * References for the journal clue panel: an ordered list of clue slots and, for each slot, its
 * container, placeholder image, clue image and button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alsanor.Adv5.Journal
{
    public class JournalCluesView : MonoBehaviour
    {
        /// <summary>
        /// Order matters here, because JournalCluesController fills these slots by position.
        /// </summary>
        public List<JournalClueView> Clues;
    }

    public class JournalClueView : MonoBehaviour
    {
        public GameObject Container;

        public UnityEngine.UI.Image Unknown;

        public UnityEngine.UI.Image Image;

        public Button ClueButton;
    }
}
