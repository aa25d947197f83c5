/*
 * Drives the loading screen shown while travelling to a friend's island or back home. Display and
 * DisplayHome fill the headline texts, switch the root object on and return a coroutine that waits
 * one second and then yields this controller. SetProgress fills the progress bar, and Hide fires
 * the animator's hide trigger and switches the root off after one and a half seconds. Display
 * stores the visited name before it calls InitLoca, which reads that name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class FriendLoadingController : SceneController<FriendLoadingController,FriendLoadingRoot>
    {
        /// <summary>
        /// Hashed once, so SetTrigger does not rehash the string on each Hide.
        /// </summary>
        private readonly static int HIDE_TRIGGER =  Animator.StringToHash("hide");
        
        private string visitedSocialUserName;
        
        public bool IsActive()
        {
            // Hide switches the object off only after its delay, so this stays true while the hide
            // animation plays.
            return SceneRoot.gameObject.activeSelf;
        }
         
        public IEnumerator<FriendLoadingController> Display(string socialUserName)
        {
            visitedSocialUserName = socialUserName;
            
            SceneRoot.gameObject.SetActive(true);           
            InitLoca();
            // The one-second wait keeps the screen up before the caller continues, and yielding
            // this passes the controller back as the coroutine's result.
            return AwaitConstants.WaitOneSecond.ContinueWith(() => Coroutines.Coroutines.Yield(this));
        }
        
        public IEnumerator<FriendLoadingController> DisplayHome()
        {
            InitLocaHome();
            SceneRoot.gameObject.SetActive(true);           
            return AwaitConstants.WaitOneSecond.ContinueWith(() => Coroutines.Coroutines.Yield(this));
        }
        
        /// <summary>
        /// Image.fillAmount is read in the range 0 to 1, so pass a fraction, e.g. 0.5 for half.
        /// </summary>
        public void SetProgress(float progress)
        {
            SceneRoot.ProgressBar.fillAmount = progress;
        }

        private void InitLocaHome()
        {
            // Clears the first headline so friend-visit text from an earlier Display does not
            // remain on the home screen.
            SceneRoot.Headline1.text = string.Empty;
            SceneRoot.Headline2.text = LocalisationService.GetText("visit_friends.loading.travel_home");
        }
        
        private void InitLoca()
        {
            SceneRoot.Headline1.text = LocalisationService.GetText("visit_friends.loading.travel_friend");
            // A null or empty name falls back to the generic unknown-friend headline.
            if (!visitedSocialUserName.IsNullOrEmpty())
            {
                SceneRoot.Headline2.text = LocalisationService.GetText("visit_friends.loading.travel_friendname", "friendname", visitedSocialUserName);
            }
            else
            {
                SceneRoot.Headline2.text = LocalisationService.GetText("visit_friends.loading.travel_friendname_unknown");
            }
            // Random.Range with int arguments excludes the maximum, so it returns 0 or 1 and each
            // tip shows about half the time.
            SceneRoot.Tipp.text =  UnityEngine.Random.Range(0, 2) == 1 ? LocalisationService.GetText("visit_friends.loading.tip1") :  LocalisationService.GetText("visit_friends.loading.tip2");
        }

        public IEnumerator Hide()
        {
            SceneRoot.ScreenAnimator.SetTrigger(HIDE_TRIGGER);
            // Switching off is delayed so the hide animation can play before the object
            // disappears.
            return AwaitConstants.WaitOneAndHalfSecond.ContinueWith(() => SceneRoot.gameObject.SetActive(false));
        }
    }
}
