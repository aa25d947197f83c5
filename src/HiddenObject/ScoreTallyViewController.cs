/*
 * Fills the score tally texts and counts the centre score up. InitScores zeroes the counter and
 * writes each localised title next to its scoring value. AnimateCenterScore tweens the counter
 * toward its current value plus an amount. InitFinalState finishes the last tween and writes the
 * total. Init must come first, since every method uses the view.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.UnityFramework;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.HiddenObject {
    public class ScoreTallyViewController {
        private const float CenterScoreTweenDuration = 0.5f;

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public SceneScoring SceneScoring { private get; set; }

        private ScoreTallyView view;

        private int currentCenterScore;

        private Tweener tween;

        public void Init(ScoreTallyView view) {
            this.view = view;
        }

        public void InitScores() {
            currentCenterScore = 0;

            view.ScoreText.text = currentCenterScore.ToString();

            view.BaseScoreTitle.text = LocalisationService.GetText("ho.endround.base_score");
            view.BaseScoreSubtitle.text = SceneScoring.BaseScore.ToString();
            

            view.AccuracyBonusTitle.text = LocalisationService.GetText("ho.endround.accuracy_bonus");
            view.AccuracyBonusSubtitle.text = SceneScoring.GetAccuracyBonus().ToString();

            view.TimeBonusTitle.text = LocalisationService.GetText("ho.endround.time_bonus");
            view.TimeBonusSubtitle.text = SceneScoring.GetTimeBonus().ToString();

            view.HintBonusTitle.text = LocalisationService.GetText("ho.endround.hint_bonus");
            view.HintBonusSubtitle.text = SceneScoring.GetHintBonus().ToString();
        }

        /// <summary>
        /// Completing the tween first lets its final update run before the total is written, so the
        /// total is what stays shown.
        /// </summary>
        public void InitFinalState() {
            if (tween != null) {
                tween.Kill(true);
            }
            
            view.ScoreText.text = SceneScoring.GetTotalScore().ToString();
        }

        /// <summary>
        /// The target is the counter's value at call time plus scoreToAdd: at 120 mid-tween, adding
        /// 50 tweens to 170 over 0.5 s. Only the latest tween is kept in the field.
        /// </summary>
        public void AnimateCenterScore(int scoreToAdd) {
            var newScore = currentCenterScore + scoreToAdd;
            tween = DOTween.To(() => currentCenterScore,
                               (x) => { currentCenterScore = x; },    
                               newScore,
                               CenterScoreTweenDuration).OnUpdate(() => { view.ScoreText.text = currentCenterScore.ToString(); });
        }
    }
}
