/*
 * Turns a freshly loaded hidden-object scene into a playable round. Execute finds the scene root
 * by name and picks the items to find for the scene's star level. It then moves the root under the
 * game's scene parent and runs the setup steps in a fixed order. The steps share state through the
 * injected HiddenObjectSession: SetupInteractables fills it with the items to find, and
 * PickFirstItems and SetupSceneChests read from it afterwards. Camera, touch, collider, drawer,
 * hint and UI setup are handed to the injected controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Testing;

namespace Alsanor.Adv5.HiddenObject
{
    public class PrepareSceneCommand : ICommand
    {
        private readonly NLog.Log Log = NLog.Log.Logger<PrepareSceneCommand>();

        private GameObject scene;

        public PrepareSceneCommand() {}

        [Inject]
        public HiddenObjectSession Session { private get; set; }

        [Inject]
        public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { private get; set; }

        [Inject]
        public SceneEffectOverlayController SceneEffectOverlayController { private get; set; }

        [Inject]
        public SceneDifficultyConfigService SceneDifficultyConfigService { private get; set; }

        [Inject]
        public SceneScoringConfigService SceneScoringConfigService { private get; set; }

        [Inject]
        public SceneScoring SceneScoring { private get; set; }

        [Inject]
        public BonusBarViewController BonusBarViewController { private get; set; }

        [Inject]
        public SceneChestPicker SceneChestPicker { private get; set; }

        [Inject]
        public HiddenObjectSceneGestureController SceneGestureController { private get; set; }

        [Inject]
        public DrawerViewContoller DrawerViewContoller { private get; set; }

        [Inject]
        public HintButtonViewController HintButtonViewController { private get; set; }

        [Inject]
        public EventSystemService EventSystemService { private get; set; }
        
        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }

        public void Execute()
        {
            // GameObject.Find only returns active objects, so the root must be active and named
            // exactly SceneRootName. During a replay the old root is renamed and deactivated
            // first, so this lookup returns the new one.
            scene = GameObject.Find(AssetBundleConstants.SceneRootName);
            Assert.That(scene != null, "Please name the root object " + AssetBundleConstants.SceneRootName);
            // Items are chosen while the root still sits in its loaded scene, before reparenting.
            // This call also displays the clue when one will be found.
            List<HiddenObjectSceneItem> itemsToFind = DetermineItemsToFind(scene);

            Log.Debug("start prepare scene");
            ReparentScene(scene);
            ReplaceShaders(scene);
            SetupCameras();
            SetupTouchInteraction();
            SetupCollider();
            // SetupInteractables has to run before PickFirstItems and SetupSceneChests, because it
            // is the step that adds the items to the session.
            SetupInteractables(scene, itemsToFind.Cast<SceneItem>().ToList());
            SetupScoring();
            PickFirstItems();
            SetupSceneChests();
            SetupDrawer();
            SetupHint();
            DisplayUI();
            Log.Debug("end prepare scene");
        }

        private void ReparentScene(GameObject parent) {
            // worldPositionStays is true, so the root keeps its world placement under SceneParent.
            // Reparenting comes before the unload, so the root is moved out of the scene being
            // unloaded instead of being unloaded with it.
            parent.transform.SetParent(HiddenObjectSceneController.SceneRoot.SceneParent, true);

            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(Session.Scene.Id);
        }

        private void ReplaceShaders(GameObject parent) {
            parent.ReplaceDefaultSpriteShader();
        }

        private void SetupCameras()
        {
            HiddenObjectSceneController.SetupCamera();
        }

        private void SetupTouchInteraction() {
            HiddenObjectSceneController.SetupTouchInteraction();
            // The gesture controller gets the scene camera as its main camera and the effect
            // overlay camera as its only extra camera.
            SceneGestureController.Init(HiddenObjectSceneController.SceneRoot.Camera, new List<Camera> { SceneEffectOverlayController.SceneRoot.Camera }, EventSystemService);
        }

        private void SetupCollider()
        {
            // Setting the size to SceneSize and the offset to half of it makes the box start at
            // the origin. For example, a 2000 by 1000 scene gives a collider spanning (0,0) to
            // (2000,1000) in the root's local space.
            HiddenObjectSceneController.SceneRoot.Collider.size = new Vector2(SceneConstants.SceneSize.x, SceneConstants.SceneSize.y);
            HiddenObjectSceneController.SceneRoot.Collider.offset = new Vector2(SceneConstants.SceneSize.x / 2f, SceneConstants.SceneSize.y / 2f);
        }

        private void SetupInteractables(GameObject parent, List<SceneItem> itemsToFind)
        {
            Log.Debug("setup interactables");
            // Everything is hidden first, and then only the current difficulties, the visible
            // blockers and the chosen clue are shown again. This also hides the clue that
            // DetermineItemsToFind displayed, which is why it is displayed again below.
            HideAndDisableAll(parent);
            DisplayCurrentDifficulties(parent);
            DisplayCurrentBlockers(parent);

            // The clue is looked up again here and placed among the first three entries of the
            // list of items to find.
            if (Session.Scene.WillFindClue()) {
                var visibleClue = GetVisibleClue(parent);
                visibleClue.Display();
                InsertClue(itemsToFind, visibleClue);
            }

            TrySetupForTestMode(itemsToFind);

            Session.AddItems(itemsToFind);
        }

        private void TrySetupForTestMode(IEnumerable<SceneItem> itemsToFind)
        {
            // In highlight mode every item to find, the clue included, gets an outline component
            // with a fixed colour and spread.
            if (SceneTestingUtil.IsHighlightCluesEnabled()) {
                foreach (var item in itemsToFind) {
                    var outline = item.Item.AddComponent<_2dxFX_Outline>();
                    Color color;
                    ColorUtility.TryParseHtmlString("#00D5FFFF", out color);
                    outline._ColorX = color;
                    outline._OutLineSpread = 0.015f;
                }
            }
        }

        private void SetupSceneChests()
        {
            var chests = SceneChestPicker.Pick();
            AssignChestsToHiddenObjects(chests);
        }

        private void SetupDrawer()
        {
            DrawerViewContoller.Init(HiddenObjectUIController.SceneRoot.Drawer);
        }

        private void SetupHint() {
            HintButtonViewController.ResetHint();
        }

        private void DisplayUI() {
            HiddenObjectUIController.DisplayUI(false);
        }

        private void AssignChestsToHiddenObjects(List<SceneChestConfig.ChestConfig> chests)
        {
            // Chests normally go only to items after the first four in the session's list. If that
            // leaves fewer items than chests, all items become candidates. For example, 10 items
            // and 3 chests give 6 >= 3, so items five to ten are used.
            var startIndex = 4;
            if (Session.AllItems.Count() - startIndex < chests.Count) {
                Log.Warn("Not enough items to find & assigning chests to. item count: {0}, chest count: {1}", Session.AllItems.Count(), chests.Count);
                startIndex = 0;
            }
            // Sorting by a new Guid shuffles the candidates; the first chests.Count are taken and
            // then sorted by ascending difficulty, so chests[0] goes to the easiest picked item.
            var items = Session.AllItems.Skip(startIndex).OrderBy(item => Guid.NewGuid()).Take(chests.Count).OrderBy(item => ((HiddenObjectSceneItem)item).Difficulty).ToList();
            // Rewards are created from the chests in the same order, so index i ties one item, one
            // chest and one reward together.
            RewardController[] rewardControllers = RewardControllerFactory.Create(chests.Select(chest => chest.Reward));
            for (var index = 0; index < chests.Count; index++)
            {
                var item = items[index];
                var chest = chests[index];
                var reward = rewardControllers[index];
                Session.ItemsWithChests.Add(item, new ChestAndReward(chest, reward));
                Log.Debug("pick and assign chest: {0} => {1}x {2} (chest.rarity: {3}, reward.type: {4}, reward.id: {5})", item.name, reward.Amount, reward.Id, chest.Rarity, chest.Reward.Type, chest.Reward.Id);
            }
        }

        private void SetupScoring()
        {
            // The scoring config depends on the scene's star count, and its ChainBonus also sets
            // up the bonus bar.
            var config = SceneScoringConfigService.GetConfig(Session.Scene.Stars);
            SceneScoring.Init(config);
            BonusBarViewController.Init(HiddenObjectUIController.SceneRoot.BonusBar, config.ChainBonus);
        }

        private void PickFirstItems()
        {
            // Dequeues MaxActiveObjects items from the session, shows each item's name in the UI
            // and enables its collider. This depends on SetupInteractables having already added
            // the items.
            for (var i = 0; i < SceneConstants.MaxActiveObjects; i++)
            {
                var item = Session.DequeueNextItem();
                HiddenObjectUIController.DisplayItemName(item);
                item.EnableCollider();
            }
        }

        private void HideAndDisableAll(GameObject parent)
        {
            // GetAll also searches inactive children, so items that are already inactive are still
            // hidden and have their colliders disabled.
            var sceneItems = GetAll<SceneItem>(parent);
            foreach (var sceneitem in sceneItems)
            {
                sceneitem.Hide();
                sceneitem.DisableCollider();
            }
        }

        private void DisplayCurrentDifficulties(GameObject parent)
        {
            var itemsToDisplay = GetVisibleItems(parent);

            foreach (var item in itemsToDisplay)
            {
                item.Display();
            }
        }

        private void DisplayCurrentBlockers(GameObject parent)
        {
            List<HiddenObjectBlockerItem> blockerItems = GetAll<HiddenObjectBlockerItem>(parent);
            foreach (HiddenObjectBlockerItem blockerItem in blockerItems)
            {
                // Only blockers whose IsVisible check passes for the current scene are shown
                // again.
                if (blockerItem.IsVisible(Session.Scene))
                {
                    blockerItem.Display();
                }
            }
        }

        private List<HiddenObjectSceneItem> DetermineItemsToFind(GameObject parent) {
            Log.Debug("determine items to find");
            var config = SceneDifficultyConfigService.GetConfig(Session.Scene.Stars);

            List<HiddenObjectSceneItem> items = GetAll<HiddenObjectSceneItem>(parent);
            List<HiddenObjectBlockerItem> blockerItems = GetAll<HiddenObjectBlockerItem>(parent);
            List<HiddenObjectClueItem> clues = DetermineClueToFind(parent);
            // The clue is displayed before filtering and is passed to the filter along with the
            // items and blockers. CurrentItems(true) then yields the final list.
            clues.ForEach(clue => clue.Display());
            
            var filter = new HiddenObjectItemFilter(items, blockerItems, clues, Session.Scene, config);

            return filter.CurrentItems(true);
        }

        private List<HiddenObjectClueItem> DetermineClueToFind(GameObject parent)
        {
            // Returns a one-element list when the scene will find a clue and an empty list
            // otherwise, so callers need no null check.
            return Session.Scene.WillFindClue() ? new List<HiddenObjectClueItem> {GetVisibleClue(parent)} : new List<HiddenObjectClueItem>();
        }

        private HiddenObjectClueItem GetVisibleClue(GameObject parent) {
            var items = GetAll<HiddenObjectClueItem>(parent);
            // Picks the clue whose GameObject name is CluePrefix plus the id at index
            // Session.Scene.Clues in the config's ClueIds. First throws if no clue in the
            // hierarchy has that name.
            return items.First(clue => clue.gameObject.name.Equals(SceneConstants.CluePrefix + Session.Scene.Config.ClueIds[Session.Scene.Clues]));
        }

        private void InsertClue(List<SceneItem> itemsToFind, HiddenObjectClueItem clue) {
            // Unity's integer Random.Range excludes the upper bound, so the index is 0, 1 or 2. In
            // test mode the clue is inserted and the list grows by one. Otherwise the clue
            // replaces the item at that index, which then is no longer searched for, so the list
            // needs at least three items.
            var indexToInsert = UnityEngine.Random.Range(0, 3);
            if (SceneTestingUtil.IsTestModeEnabled()) {
                itemsToFind.Insert(indexToInsert, clue);
                Log.Info("Inserted [{0}]", clue.name);
            } else {
                var item = itemsToFind[indexToInsert];
                itemsToFind[indexToInsert] = clue;
                Log.Info("Replaced [{0}] with [{1}]", item.name, clue.name);
            }
        }

        private List<T> GetAll<T>(GameObject parent) where T : SceneItem {
            return parent.transform.GetComponentsInChildren<T>(true).ToList();
        }

        private List<HiddenObjectSceneItem> GetVisibleItems(GameObject parent)
        {
            var config = SceneDifficultyConfigService.GetConfig(Session.Scene.Stars);

            var items = GetAll<HiddenObjectSceneItem>(parent);
            var result = new List<HiddenObjectSceneItem>();
            
            // Every item of a difficulty whose configured amount is above zero is shown, not just
            // that many items. For example, amounts {A: 3, B: 0} show all A items and no B items.
            foreach(var difficultyAmountPair in config.Difficulty.ItemAmountAtDifficulty) {
                var difficulty = difficultyAmountPair.Key;
                var amount = difficultyAmountPair.Value;
                if (amount > 0) {
                    result.AddRange(items.Where(item => item.Difficulty == difficulty));
                }
            }
            return result;
        }
    }
}
