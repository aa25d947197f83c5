/*
 * Binds one leaderboard entry to its card view and runs the card's tweens. Update first calls
 * Cleanup to stop any pending image load and rank/score animation. It then fills in the name, the
 * rank and the score for the current chapter and scene, and takes the profile picture from the
 * cache or starts loading it. currentRank and currentScore mirror the shown text, so
 * AnimateRankAndScore tweens from what is on screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardCardViewController : CellViewController<ISocialUser, LeaderboardCardView>
    {
        /// <summary>
        /// Read back through stayActive. The list sets it on cards it reparents for the take-over
        /// animation, and Cleanup clears it on the next rebind.
        /// </summary>
        public bool KeepElementActive;
        
        protected ISocialUser user;
        protected int index;

        /// <summary>
        /// Written only by SetScore and SetRank; these are the start values read by the DOTween
        /// getters in AnimateRankAndScore.
        /// </summary>
        protected long currentScore;
        protected int currentRank;

        [Inject] public HiddenObjectSession Session { protected get; set; }
        [Inject] public AudioService AudioService { protected get; set; }
        [Inject] public SocialImageService SocialImageService { private get; set; }

        public override bool stayActive { get { return KeepElementActive; } }

        private Future loadingUserImageFuture;

        private Sequence rankAndScoreAnimation;

        public override void Update(ISocialUser data, int index)
        {
            // Stops work for the previously bound user before the card shows a new one.
            Cleanup();
            
            this.index = index;
            user = data;
            
            InitText();
            InitUserImage();
        }

        public virtual Tween Display(float startOffset, float duration)
        {
            // The card starts startOffset away from its parent position and springs back to local
            // Y 0 with an elastic ease.
            View.transform.SetLocalY(startOffset);
            return View.transform.DOLocalMoveY(0f, duration).SetEase(Ease.OutElastic, 1f, 0.8f);
        }

        public virtual Tween MoveToParentPosition(float duration, Ease ease = Ease.Unset)
        {
             // Local Y 0 is the parent's position. After the list reparents the view and keeps its
             // world position, this slides the card into its new container.
             return View.transform.DOLocalMoveY(0f, duration).SetEase(ease);
        }

        public override void Dispose()
        {
            loadingUserImageFuture.SafeDispose();
            rankAndScoreAnimation.SafeKill();
            base.Dispose();
        }

        public void SetScore(long score)
        {
            currentScore = score;
            View.HighScore.text = score.ToString();
        }
        
        public virtual void SetRank(int rank)
        {
            currentRank = rank;
            View.Rank.text = rank.ToString();
        }


        public virtual Sequence AnimateRankAndScore(int newRank, long newScore, float duration, Ease ease = Ease.Unset)
        {
            rankAndScoreAnimation = DOTween.Sequence();
            // Tweening through SetRank rewrites the text on every step, so the rank counts through
            // the values in between.
            rankAndScoreAnimation.Append(DOTween.To(() => currentRank, SetRank, newRank, duration));
            // Callers pass -1 to animate only the rank, which skips the score tween and both
            // sounds.
            if (newScore > 0)
            {
                rankAndScoreAnimation.Join(DOTween.To(() => currentScore, SetScore, newScore, duration));
                rankAndScoreAnimation.InsertCallback(0f, () => AudioService.PlaySFX(AudioId.high_score_counter_loop));
                rankAndScoreAnimation.InsertCallback(duration, PlayFinalSound);
            }
            rankAndScoreAnimation.SetEase(ease);

            return rankAndScoreAnimation;
        }

        private void PlayFinalSound()
        {
            // A first-place result plays the personal-best sound only when the high-score rank
            // changed, and otherwise plays nothing. Any other result plays the counter-end sound.
            if (Session.RankedFirst())
            {
                if (Session.GetPreviousHighScoreRank() != Session.GetNewHighScoreRank())
                {
                    AudioService.PlaySFX(AudioId.high_score_personal_best);
                }
            }
            else
            {
                AudioService.PlaySFX(AudioId.high_score_counter_end);
            }
        }

        protected virtual void Cleanup()
        {
            loadingUserImageFuture.SafeDispose();
            rankAndScoreAnimation.SafeKill();
            KeepElementActive = false;
        }

        private void InitText()
        {
            var chapter = Session.Scene.Config.ChapterId;
            var scene = Session.Scene.Config.GetSceneNumber();
            View.Name.text = user.GetName();
            // Ranks are 1-based, so index 0 shows rank 1.
            SetRank(index + 1);
            SetScore(user.GetHighScore(chapter,scene));
        }

        private void InitUserImage()
        {
            // A cached sprite is shown at once. Otherwise the default picture stays until the load
            // finishes.
            var cachedImage = SocialImageService.GetCachedImage(user.GetPictureUrl());
            if (cachedImage != null)
            {
                View.ProfileImage.sprite = cachedImage;
            }
            else
            {
                View.ProfileImage.sprite = View.DefaultProfileImage;
                loadingUserImageFuture = SocialImageService.LoadPicture(user.GetPictureUrl())
                    .ContinueWith(sprite =>
                    {
                        // The view may be gone by the time the load completes, and a null sprite
                        // falls back to the default picture.
                        if (View != null)
                        {
                            View.ProfileImage.sprite = sprite != null ? sprite : View.DefaultProfileImage;
                        }
                    })
                    .StartAndCatch();
            }
        }
    }
}
