/*
 * Chooses which hidden-object items the player must find in the current scene. CurrentItems runs a
 * fixed pipeline. A physics step first refreshes contacts, and items above the configured maximum
 * difficulty are hidden. Items that touch a clue or blocker and lie behind it are then dropped, a
 * quota is drawn for each difficulty from highest to lowest, and the result is ordered by
 * ascending difficulty. The touching map built during selection is stored in a field and read when
 * a picked item's neighbours are removed, so it must be filled before any pick. In test mode,
 * covered items are kept and 16 items of one difficulty are requested, and running out yields
 * fewer picks rather than an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Testing;
using Physics2D = UnityEngine.Physics2D;

namespace Alsanor.Adv5.HiddenObject
{
    public class HiddenObjectItemFilter
    {
        private readonly List<HiddenObjectSceneItem> allItemsInScene;
        private readonly List<HiddenObjectBlockerItem> blockers;
        private readonly List<HiddenObjectClueItem> clues;
        private readonly SceneDifficultyConfig difficultyConfig;
        
        /// <summary>
        /// Maps each uncovered item to the other uncovered items its collider touches. It is
        /// rebuilt on every FilterFindableItems call and read by
        /// RemoveItemAndOverlappingItemsFromPotentialItems.
        /// </summary>
        private Dictionary<HiddenObjectSceneItem, List<HiddenObjectSceneItem>> overlappingItems;

        /// <summary>
        /// The lists are stored as given, so allItemsInScene is read again on each CurrentItems
        /// call.
        /// </summary>
        public HiddenObjectItemFilter(List<HiddenObjectSceneItem> allItemsInScene,
                                      List<HiddenObjectBlockerItem> blockers, 
                                      List<HiddenObjectClueItem> clues, 
                                      SceneState scene,
                                      SceneDifficultyConfig difficultyConfig)
        {
            this.allItemsInScene = allItemsInScene;
            this.blockers        = blockers;
            this.clues           = clues;
            this.difficultyConfig   = difficultyConfig;
        }

        public List<HiddenObjectSceneItem> CurrentItems(bool shuffle = true)
        {
            // Physics2D.IsTouching reads contacts from the last simulation step, so one step is
            // run first to make the touch checks below reflect current collider positions.
            ForceUpdatePhysics();

            List<HiddenObjectSceneItem> visibleItems = FilterByDifficulty(allItemsInScene);
            // Items cut by difficulty are hidden in the scene, and the visible list passes through
            // unchanged.
            visibleItems = HideRemainingItems(allItemsInScene, visibleItems);
            visibleItems = FilterCoveredItems(visibleItems);
            visibleItems = FilterFindableItems(visibleItems, shuffle);
            // OrderBy is stable, so items of equal difficulty keep their picking order, which is
            // random when shuffle is true.
            visibleItems = SortByDifficulty(visibleItems);

            return visibleItems;
        }

        private static void ForceUpdatePhysics()
        {
            // Automatic simulation is switched off only around the single manual 0.1 second
            // Simulate call and turned back on right after.
            Physics2D.autoSimulation = false;
            Physics2D.Simulate(0.1f);
            Physics2D.autoSimulation = true;
        }

        private List<HiddenObjectSceneItem> FilterByDifficulty(List<HiddenObjectSceneItem> items)
        {
            int maxDifficulty = difficultyConfig.GetMaxDifficulty();
            // The bound is inclusive: with a maximum of 2, items of difficulty 0, 1 and 2 remain.
            return items.Where(item => item.Difficulty <= maxDifficulty).ToList();
        }

        private List<HiddenObjectSceneItem> HideRemainingItems(List<HiddenObjectSceneItem> all,
                                                               List<HiddenObjectSceneItem> visibleItems)
        {
            foreach (HiddenObjectSceneItem sceneItem in all)
            {
                if (!visibleItems.Contains(sceneItem))
                {
                    sceneItem.Hide();
                }
            }

            return visibleItems;
        }

        private List<HiddenObjectSceneItem> FilterCoveredItems(List<HiddenObjectSceneItem> visibleItems)
        {
            // In testMode, do not filter covered items so all clues can be shown when testMode is active:
            if (SceneTestingUtil.IsTestModeEnabled())
            {
                return visibleItems;
            }

            var coveredItems = new List<HiddenObjectSceneItem>();

            // Clues and blockers are merged as SceneItem so both act as covers, and the lambda
            // parameter named clue stands for blockers too.
            IEnumerable<SceneItem> protectors = clues.Cast<SceneItem>().Concat(blockers.Cast<SceneItem>());
            // An item counts as covered when a cover touches its collider and IsBehind reports it
            // behind that cover. An item covered by several covers is added several times, which
            // the RemoveAll below tolerates.
            coveredItems.AddRange(protectors.SelectMany(clue => visibleItems.Where(item => clue.IsTouching(item) && item.IsBehind(clue))));

            // RemoveAll edits the incoming list in place, which is the list produced by
            // FilterByDifficulty.
            visibleItems.RemoveAll(item => coveredItems.Contains(item));

            return visibleItems;
        }

        private List<HiddenObjectSceneItem> FilterFindableItems(List<HiddenObjectSceneItem> visibleItems, bool shuffle)
        {
            var findableItems = new List<HiddenObjectSceneItem>();

            // Picks are drawn from this copy, so removals during selection leave visibleItems
            // intact for the fallback search.
            List<HiddenObjectSceneItem> potentialItems = CreatePotentialItemsList(visibleItems, shuffle);
            // The map is built from the uncovered items, so every item that can be picked is a key
            // when its neighbours are removed.
            overlappingItems = FindOverlappingItems(visibleItems);

            if (SceneTestingUtil.IsTestModeEnabled())
            {
                // A star value of 5 maps to difficulty 4, the top of the item Difficulty range;
                // any other star value is used as the difficulty directly.
                int       difficulty = difficultyConfig.Stars != 5 ? difficultyConfig.Stars : 4;
                const int amount     = 16;

                List<HiddenObjectSceneItem> visible = SelectItemsAtDifficulty(difficulty, amount, potentialItems, visibleItems);
                findableItems.AddRange(visible);
            }
            else
            {
                // Quotas are filled from the hardest difficulty down, so harder items claim space
                // first, and the easier items they touch are excluded before their own turn.
                IterateOverDifficultyHighestToLowest(difficulty =>
                                                     {
                                                         int amount = difficultyConfig.GetAmountAtDifficulty(difficulty);

                                                         List<HiddenObjectSceneItem> visible =
                                                             SelectItemsAtDifficulty(difficulty, amount, potentialItems,
                                                                                     visibleItems);
                                                         findableItems.AddRange(visible);
                                                     });
            }

            return findableItems;
        }

        private List<HiddenObjectSceneItem> CreatePotentialItemsList(List<HiddenObjectSceneItem> visibleItems,
                                                                     bool shuffle)
        {
            return shuffle
                       ? new List<HiddenObjectSceneItem>(visibleItems).Shuffle()
                       : new List<HiddenObjectSceneItem>(visibleItems);
        }

        private Dictionary<HiddenObjectSceneItem, List<HiddenObjectSceneItem>>
            FindOverlappingItems(List<HiddenObjectSceneItem> items)
        {
            var map = new Dictionary<HiddenObjectSceneItem, List<HiddenObjectSceneItem>>();

            foreach (HiddenObjectSceneItem item in items)
            {
                map.Add(item, new List<HiddenObjectSceneItem>());

                foreach (HiddenObjectSceneItem next in items)
                {
                    if (item != next && item.IsTouching(next))
                    {
                        List<HiddenObjectSceneItem> list = map[item];
                        list.Add(next);
                    }
                }
            }

            return map;
        }

        private void IterateOverDifficultyHighestToLowest(System.Action<int> action)
        {
            // Example: a maximum of 3 gives four iterations, with difficulties 3, 2, 1 and 0.
            var iterations = difficultyConfig.GetMaxDifficulty() + 1;

            for (int i = iterations; i > 0; --i)
            {
                int difficulty = i - 1;
                action(difficulty);
            }
        }

        private List<HiddenObjectSceneItem> SelectItemsAtDifficulty(int difficulty,
                                                                    int amount,
                                                                    List<HiddenObjectSceneItem> potentialItems,
                                                                    List<HiddenObjectSceneItem> visibleItems)
        {
            var selectedItems = new List<HiddenObjectSceneItem>();

            // Each pass uses up one unit of the quota whether or not an item was found, so the
            // loop ends after amount passes. An amount of zero or less selects nothing.
            while (amount > 0)
            {
                HiddenObjectSceneItem itemToFind = SelectFindableItemOrUseFallback(difficulty, potentialItems, visibleItems, selectedItems);

                // A null result only happens in test mode, because the fallback throws otherwise.
                // The slot is then skipped.
                if (itemToFind == null && SceneTestingUtil.IsTestModeEnabled())
                {
                    amount--;
                    continue;
                }

                RemoveItemAndOverlappingItemsFromPotentialItems(itemToFind, potentialItems);
                selectedItems.Add(itemToFind);
                amount--;
            }

            return selectedItems;
        }

        private HiddenObjectSceneItem SelectFindableItemOrUseFallback(int difficulty,
                                                                      List<HiddenObjectSceneItem> potentialItems,
                                                                      List<HiddenObjectSceneItem> visibleItems,
                                                                      List<HiddenObjectSceneItem> selectedItems)
        {
            // Takes the first matching item left in the potential list, which follows the shuffled
            // order when shuffle is on.
            var itemToFind = SelectFindableItem(difficulty, potentialItems);

            if (itemToFind == null)
            {
                // When no free item of this difficulty remains, the fallback may still choose one
                // that was removed because it touches an earlier pick, as long as it is not
                // already in this difficulty's selection.
                itemToFind = SelectFallbackItem(difficulty, visibleItems, selectedItems);
            }

            return itemToFind;
        }

        private HiddenObjectSceneItem SelectFindableItem(int difficulty,
                                                                           IEnumerable<HiddenObjectSceneItem>
                                                                               potentialItems)
        {
            return potentialItems.FirstOrDefault(item => item.Difficulty == difficulty);
        }

        private HiddenObjectSceneItem SelectFallbackItem(int difficulty,
                                                         List<HiddenObjectSceneItem> visibleItems,
                                                         List<HiddenObjectSceneItem> findableItems)
        {
            // Fallback picks follow the order of visibleItems, not the shuffled order.
            foreach (HiddenObjectSceneItem item in visibleItems)
            {
                if (item.Difficulty == difficulty && !findableItems.Contains(item))
                {
                    return item;
                }
            }

            if (SceneTestingUtil.IsTestModeEnabled())
            {
                return null;
            }
            
            // Outside test mode, running out of items at a difficulty aborts CurrentItems with
            // this exception.
            throw new System.Exception("[No More Items] Could not find more hidden object items with difficulty " +
                                       difficulty);
        }

        private void RemoveItemAndOverlappingItemsFromPotentialItems(HiddenObjectSceneItem item,
                                                                     List<HiddenObjectSceneItem> potentialItems)
        {
            // The item must be a key in the map. Both normal and fallback picks come from
            // visibleItems, which the map was built from.
            List<HiddenObjectSceneItem> overlapping = overlappingItems[item];
            
            potentialItems.Remove(item);
            
            foreach (HiddenObjectSceneItem overlap in overlapping)
            {
                // Only neighbours of equal or lower difficulty are excluded. Example: picking a
                // difficulty-3 item that touches items of difficulty 1 and 4 removes the
                // difficulty-1 item, while the difficulty-4 item stays, though its quota was
                // already drawn.
                if (overlap.Difficulty <= item.Difficulty)
                {
                    potentialItems.Remove(overlap);
                }
            }
        }

        private List<HiddenObjectSceneItem> SortByDifficulty(List<HiddenObjectSceneItem> itemsToFind) =>
            itemsToFind.OrderBy(o => o.Difficulty).ToList();
    }
}
