/*
 * Runs a fixed sequence of five tutorial captions over three panels: ship, picture and locket. A
 * queue pairs each caption line with the panel that shows it. Init builds the panels and the queue
 * and loads the ship character. ChildrenInitialized downloads localised caption texts and then
 * starts the dialogue on the first line. Each DisplayNextOrComplete call drops the current line,
 * crossfades to the next line's panel if that panel differs, and returns the next line. When only
 * the last line remains, the call completes whatever is waiting on Await.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelCaptionsController : SceneController<FunnelCaptionsController, FunnelCaptionsRoot>
    {
        private WaitForCompletion waitForCompletion;
        private CaptionPanelController captionPanelControllerShip;
        private CaptionPanelController captionPanelControllerPicture;
        private CaptionPanelController captionPanelControllerLocket;
        /// <summary>
        /// The head of the queue is the line on screen; each advance removes exactly one line.
        /// </summary>
        private Queue<KeyValuePair<DialogueLineConfig, CaptionPanelController>> captionConfiguration;
        private int totalCaptionCount;

        [Inject] public AssetBundleService AssetBundleService { get; set; }

        /// <summary>
        /// Counts the lines already passed: 0 while the first line shows, and 4 once the fifth and
        /// final line is reached.
        /// </summary>
        public int CurrentCaptionIndex
        {
            get
            {
                return (totalCaptionCount - captionConfiguration.Count);
            }
        }
        
        public override IEnumerator Init()
        {
            captionPanelControllerShip = InjectionFactory.Create<CaptionPanelController>();
            captionPanelControllerShip.Init(SceneRoot.CaptionPanelShip);
            captionPanelControllerShip.SetActive(true);
            
            captionPanelControllerPicture = InjectionFactory.Create<CaptionPanelController>();
            captionPanelControllerPicture.Init(SceneRoot.CaptionPanelPicture);
            // Picture and locket start inactive with zero alpha so a crossfade can fade them in
            // later; only the ship panel is visible at first.
            captionPanelControllerPicture.SetupAsHidden();
            
            captionPanelControllerLocket = InjectionFactory.Create<CaptionPanelController>();
            captionPanelControllerLocket.Init(SceneRoot.CaptionPanelLocket);
            captionPanelControllerLocket.SetupAsHidden();
            
            captionConfiguration = new Queue<KeyValuePair<DialogueLineConfig, CaptionPanelController>>();
            EnqueueLine("tutorial.funnel_captions_ship1", captionPanelControllerShip);
            EnqueueLine("tutorial.funnel_captions_picture1", captionPanelControllerPicture);
            EnqueueLine("tutorial.funnel_captions_picture2", captionPanelControllerPicture);
            EnqueueLine("tutorial.funnel_captions_ship2", captionPanelControllerShip);
            EnqueueLine("tutorial.funnel_captions_locket", captionPanelControllerLocket);
            
            totalCaptionCount = captionConfiguration.Count;
            
            SceneRoot.CaptionPanelCamera.ApplySceneCameraSettings(2f);
            
            waitForCompletion = new WaitForCompletion();
            return base.Init().ContinueWith(() => captionPanelControllerShip.LoadCharacter("june", "idle", -1));
        }

        public override IEnumerator ChildrenInitialized()
        {
            return DownloadLocales().ContinueWith(() =>
            {
                // Peeks rather than dequeues, so the queue head keeps matching the line shown.
                InjectionFactory.Create<InitFunnelCaptionsDialogueCommand>(captionConfiguration.Peek().Key).Execute();
            }).ContinueWith(() => base.ChildrenInitialized());
        }

        public IEnumerator Await()
        {
            return waitForCompletion.Await();
        }

        public DialogueLineConfig DisplayNextOrComplete()
        {
            // When one line or none is left, the controller completes instead of advancing and
            // returns null, which callers treat as the end.
            if (captionConfiguration.Count > 1)
            {
                return DisplayNext();
            }
            
            Complete();
            return null;
        }
        
        private IEnumerator DownloadLocales()
        {
            var assetName = string.Format(FunnelConstants.CaptionsAssetNameFormat,
                LocalisationService.CurrentBundleLocale);

            return AssetBundleService.LoadLocalisation(FunnelConstants.DialoguesAssetBundleName, assetName)
                .ContinueWith((JSONNode json) => { LocalisationService.ReplaceDialoguesLocales(json); });
        }

        private void EnqueueLine(string textKey, CaptionPanelController panelController)
        {
            captionConfiguration.Enqueue(new KeyValuePair<DialogueLineConfig, CaptionPanelController>(
                new DialogueLineConfig(DialogueConfigService.CaptionId, textKey),
                panelController));
        }

        private DialogueLineConfig DisplayNext()
        {
            // Removes the line that was on screen; its panel is the one that may fade away.
            CaptionPanelController panelToHide;
            {
                var toShow = captionConfiguration.Dequeue();
                panelToHide = toShow.Value;
            }
            
            var next = captionConfiguration.Peek();
            var panelToShow = next.Value;

            // Consecutive lines on the same panel, such as the two picture lines, need no
            // crossfade.
            if (panelToHide != panelToShow)
            {
                Crossfade(panelToShow, panelToHide, 0.6f);
            }

            return next.Key;
        }

        private void Crossfade(CaptionPanelController fadeIn, CaptionPanelController fadeOut, float duration)
        {
            // The panel with the higher sorting order is the one animated. A new panel that sorts
            // higher fades in over the old one. Otherwise, including when the orders are equal,
            // the old panel fades out to reveal the new one. Either way, the old panel is
            // deactivated when the fade ends.
            if (fadeIn.GetSortingOrder() > fadeOut.GetSortingOrder())
            {
                fadeIn.SetActive(true);
                fadeIn.FadeIn(duration, () =>
                {
                    fadeOut.SetActive(false);
                });
            }
            else
            {
                fadeIn.SetActive(true);
                fadeOut.FadeOut(duration, () =>
                {
                    fadeOut.SetActive(false);
                });
            }
        }
        
        private void Complete()
        {
            waitForCompletion.Complete();
        }
    }
}
