/*
 * Fills the journal's clue slots for one chapter. Init creates one clue controller per clue view,
 * each sharing the popup's dialogue loader controller. Each load hides every slot, runs a command
 * that downloads and initialises clue data for the chapter number, then walks the chapter's
 * hidden-object scenes in config order. Consecutive slots go to each scene's clues, and any slots
 * left over stay hidden. A clue shows as found when its scene state records more clues than the
 * clue's index within that scene.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Journal
{
    public class JournalCluesController : JournalContentSubController
    {
        /// <summary>
        /// One controller per entry of view.Clues, in the same order. The list is created in Init,
        /// so Init must run before Load.
        /// </summary>
        private List<JournalClueController> clueControllers;

        private readonly JournalCluesView view;

        private readonly JournalDialogueLoaderController dialogueLoaderController;

        public JournalCluesController(JournalCluesView view, JournalDialogueLoaderController dialogueLoaderController)
        {
            this.view = view;
            this.dialogueLoaderController = dialogueLoaderController;
        }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        public override void Init()
        {
            clueControllers = new List<JournalClueController>();
            foreach (var clueView in view.Clues)
            {
                clueControllers.Add(InjectionFactory.Create<JournalClueController>(clueView, dialogueLoaderController));
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // Only the entries are nulled. The list keeps its length.
            for (var i = 0; i < clueControllers.Count; i++)
            {
                clueControllers[i] = null;
            }
        }

        protected override IEnumerator LoadAsync()
        {
            // The base Load starts this chain and logs any failure as a warning. UpdateClues runs
            // only after the download command's coroutine has finished.
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => HideClues())
                .ContinueWith(() => InjectionFactory
                    .Create<DownloadAndInitClueServiceCommand>(chapterNumber)
                    .Execute())
                .ContinueWith(() => UpdateClues());
        }

        private void UpdateClues()
        {
            var scenes = SceneConfigService.GetConfigs(chapterNumber);
            // clueIndex runs across all scenes. For example, scenes with 3 and 2 clues fill slots
            // 0–2 and 3–4, and the loop below hides slots 5 onward. The total clue count must not
            // exceed the number of slots, or the list indexer throws.
            var clueIndex = 0;

            foreach (var config in scenes.Where(config => config.IsHiddenObjectScene))
            {
                // GetScene may return null. UpdateClue then marks the clue as not found.
                var scene = SceneStateService.GetScene(config.SceneId);
                for (var i = 0; i < config.TotalClues; i++)
                {
                    var clue = clueControllers[clueIndex];
                    // i is the clue's index within its own scene, not its slot index.
                    UpdateClue(clue, config, scene, i);

                    clueIndex++;
                }
            }

            for (var i = clueIndex; i < clueControllers.Count; i++)
            {
                var clue = clueControllers[i];
                clue.SetVisible(false);
            }
        }

        private void HideClues()
        {
            // Hides every slot before the download, so clues from a previously loaded chapter are
            // not shown while the new one loads.
            clueControllers.ForEach(clue => clue.SetVisible(false));
        }

        private void UpdateClue(JournalClueController clue, SceneConfig config, SceneState state, int clueIndex)
        {
            clue.SetVisible(true);
            clue.SetClueSprite(config, clueIndex);
            // The listener is given the chapter id, the scene number and the clue's index within
            // the scene.
            clue.AddListener(config.ChapterId, config.GetSceneNumber(), clueIndex);

            // Example: with state.Clues == 2, indices 0 and 1 are found and index 2 onward is not.
            var found = state != null && state.Clues > clueIndex;
            clue.SetFound(found);
        }

        /// <summary>
        /// Reports a clue tap to tracking, tagged with the current chapter id.
        /// </summary>
        private void OnClick(PointerEventData eventData)
        {
            var data = new Dictionary<string, object>
            {
                {TrackingKeys.Journal.UserAction, TrackingValues.Journal.TapClue},
                {TrackingKeys.Subtype1, chapterId}
            };

            TrackingService.Track(TrackingId.Journal, data);
        }
    }
}
