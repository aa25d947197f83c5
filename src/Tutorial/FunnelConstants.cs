/*
 * Holds the tutorial funnel's fixed identifiers, asset paths, timings and tracking steps as static
 * readonly fields.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public static class FunnelConstants
    {
        public static readonly string IntroAssetName = "cliffhangers/cliffhanger-intro-stream.mp4";
        public static readonly string StartStep = "ftue";
        public static readonly string PlaceChairsOnIslandStep = "place_chairs_on_island";
        public static readonly string FinishChairsOnIslandStep = "finish_chairs_on_island";
        public static readonly string UnlockSeasonStep = "unlock_tutorial_season";
        public static readonly string FirstSceneId = "001-01";
        public static readonly string SecondSceneId = "001-02";
        public static readonly int ClueTutorialChapterNumber = 1;
        public static readonly string DialoguesAssetBundleName = "locale/jj-funnel-locale";
        public static readonly string DialoguesSet = "jj-funnel";
        /// <summary>
        /// The {0} placeholder takes the current bundle locale, which FunnelCaptionsController
        /// fills in with string.Format before loading from the dialogues bundle.
        /// </summary>
        public static readonly string CaptionsAssetNameFormat = AssetBundleConstants.BundleRoot + "/locales/{0}/jj-funnel/jj-funnel-captions.json";
        /// <summary>
        /// Built from DialoguesSet, so it evaluates to jj-funnel-001.json. Static initialisers run
        /// in textual order, so DialoguesSet must stay declared above this field.
        /// </summary>
        public static readonly string DialogueAsset = DialoguesSet + "-001.json";
        public static readonly string DialogueAssetNameFormat = AssetBundleConstants.BundleRoot + "/locales/{0}/jj-funnel/jj-funnel-001.json";

        public static readonly string GardenChairsId = "457";
        public static readonly IntVector GardenChairsPosition = new IntVector(46, 51);
        public static readonly float GardenChairsCameraZoom = 0.25f;
        public static readonly float GardenChairsCameraOffsetY = 50f;
        public static readonly float WaitUntilDialogueAppears = 1f;
        public static readonly int GardenChairsStartTimer = 30;
        public static readonly float GardenChairsEndTimer = 3f;
        public static readonly float UnlockScenePopupDuration = 3f;
        public static readonly float SpeechBubbleDelay = 0.5f;
        public static readonly string FunnelTrackingType = "main";
        /// <summary>
        /// Each of these three names one FunnelTrackingStep member by its role in the dialogue
        /// sequence.
        /// </summary>
        public static readonly FunnelTrackingStep DialogueBeforeHoFunnelStep = FunnelTrackingStep.JuneMansionDialog_1;
        public static readonly FunnelTrackingStep DialogueAfterHoFunnelStep = FunnelTrackingStep.JuneTalbotDialog_1;
        public static readonly FunnelTrackingStep DialogueWithChairsFunnelStep = FunnelTrackingStep.SecondJuneTalbotDialog_1;
        public static readonly string EstateId = "1";
    }
}
