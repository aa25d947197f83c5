/*
 * Text fields for the score tally: the running centre score, plus a title and subtitle for each of
 * the base score, accuracy, time and hint bonuses.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.UnityFramework;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.HiddenObject {
    public class ScoreTallyView : MonoBehaviour {
        public TextMeshProUGUI ScoreText;

        public TextMeshProUGUI BaseScoreTitle;
        public TextMeshProUGUI BaseScoreSubtitle;

        public TextMeshProUGUI AccuracyBonusTitle;
        public TextMeshProUGUI AccuracyBonusSubtitle;

        public TextMeshProUGUI TimeBonusTitle;
        public TextMeshProUGUI TimeBonusSubtitle;

        public TextMeshProUGUI HintBonusTitle;
        public TextMeshProUGUI HintBonusSubtitle;
    }
}
