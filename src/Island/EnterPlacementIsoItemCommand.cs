/*
 * Puts an item into placement mode at a scored spot: either a new item is built from a config, or
 * an existing item is moved, near a requested position. GetIsoItemPosition tries 100 fixed offsets
 * around that position and multiplies factors together. The factors are distance to it, distance
 * to the screen centre, large neighbours on the low-x and low-y edges, free grid space and
 * viewport visibility; the highest product wins. The item is then flagged for placement, gets a
 * view, is selected and validated, tooltips hide, and its visuals download.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class EnterPlacementIsoItemCommand : ICommand
    {
        enum Weight
        {
            Origin,
            ScreenCenter,
            NextToOccupiedSpot,
            NextToEmptySpot,
            HasSpace,
        }

        /// <summary>
        /// These are multipliers applied to the score: values below 1 penalise and values above 1
        /// reward. The Origin and ScreenCenter weights are additionally divided by an exponential
        /// distance falloff.
        /// </summary>
        static readonly Dictionary<Weight, float> Weights = new Dictionary<Weight, float>
        {
            {Weight.Origin, 1f},
            {Weight.ScreenCenter, 0.35f},
            {Weight.NextToOccupiedSpot, 0.65f},
            {Weight.NextToEmptySpot, 1f},
            {Weight.HasSpace, 1.8f},
        };
        /// <summary>
        /// Built once for the type. x and y each run from -5 to 4, giving 100 offsets including
        /// (0,0), so the requested position itself is always scored.
        /// </summary>
        static readonly IntVector[] Offsets = GeneratedOffsets(10, 10);

        [Inject] public InjectionFactory InjectionFactory {get; set;}

        [Inject] public IsoItemViewFactory IsoItemViewFactory {get; set;}

        [Inject] public IslandTooltipsController IslandTooltipsController {get; set;}

        [Inject] public IGameStateService GameStateService {get; set;}

        [Inject] public IslandIsoItemDownloader IsoItemDownloader {get; set;}

        [Inject] public IsoItemConfigService IsoItemConfigService {private get; set;}

        [Inject] public GridMap GridMap {private get; set;}

        [Inject] public IslandIsometryController IslandIsometryController {private get; set;}

        IsoItemState isoItem;
        readonly IsoItemConfig config;
        readonly IntVector originPosition;
        /// <summary>
        /// Set only by the three-argument constructor and false otherwise; it is forwarded to
        /// SelectionCommand.
        /// </summary>
        readonly bool isPlacedFromShop;

        public EnterPlacementIsoItemCommand(IsoItemConfig config, IntVector position, bool isPlacedFromShop) : this(config, position)
        {
            this.isPlacedFromShop = isPlacedFromShop;
        }

        public EnterPlacementIsoItemCommand(IsoItemConfig config, IntVector position)
        {
            this.config = config;
            this.originPosition = position;
        }

        public EnterPlacementIsoItemCommand(IsoItemState isoItem, IntVector position)
        {
            this.isoItem = isoItem;
            this.originPosition = position;
            this.config = isoItem.Config;
        }

        /// <summary>
        /// Based on a PlacementScore for each of the tiles around left - top - right - bottom of the current hover tile, calculates which is best to stick the isoitem to <para />
        /// The best scoring tile is chosen as the placement position and userd as the origin of the new isoitem <para />
        /// </summary>
        public void Execute()
        {
            // Runs before the SelectionCommand further down, so this item's selection is the last
            // one issued.
            InjectionFactory.Create<DeselectionCommand>().Execute();

            // An item given to the constructor is moved; otherwise a new one is created from
            // config. Either way, the lines below read isoItem, so they rely on the Save callback
            // having already run.
            if(isoItem != null)
            {
                PlaceIsoItem();
            }
            else
            {
                CreateIsoItem();
            }

            //Set isoItem to placement mode and add it to the grid.
            isoItem.IsInPlacementMode = true;
            var view = IsoItemViewFactory.Create(isoItem);

            //Show the isoItem at the new position
            InjectionFactory.Create<SelectionCommand>(isoItem, isPlacedFromShop).Execute();

            view.ValidatePosition(isoItem.Origin);

            //Hide tooltips
            IslandTooltipsController.Hide();

            //Preload the isoItem visuals
            IsoItemDownloader.DownloadAndSwapVisuals(isoItem);
        }

        private void PlaceIsoItem()
        {
            GameStateService.Save(()=>
            {
                isoItem.Origin = GetIsoItemPosition(originPosition);
            });
        }

        private void CreateIsoItem()
        {
            GameStateService.Save(()=>
            {
                isoItem = IsoItemStateHelper.CreateIsoItemFromConfig(config, GetIsoItemPosition(originPosition), IsoItemConfigService);
            });
        }

        private IntVector GetIsoItemPosition(IntVector origin)
        {
            // find position closest to origin that allows for the least overlaps
            var bestPosition = new PlacementScore(origin, 0);

            var worldScreenCenter = Grid.ScreenCenterToGridPosition(IslandIsometryController.SceneRoot.IsoCamera);
            // Shifted back by the item size on both axes; for example, centre (20,20) and Size 2
            // give (18,18). This is only the screen-centre pull target, while the fallback return
            // uses the unshifted centre.
            var worldScreenPosition = worldScreenCenter - new IntVector(config.Size,config.Size);

            //Origin is always considered one of the evaluating positions
            foreach(var offset in Offsets)
            {
                var position = origin + offset;
                var score = 1f;

                // Example at the origin itself with the screen target 5 tiles away: 1 × 1/e^0 = 1,
                // then × 0.35/e^0.5 ≈ 0.212, × 1 with no large neighbours, and × 1.8 for space ≈
                // 0.38, kept if visible. Each extra tile of distance from the origin divides by
                // another e^0.5 ≈ 1.65.
                score = SticksToTarget(score, Weights[Weight.Origin], 0.5f, position, origin);
                score = SticksToTarget(score, Weights[Weight.ScreenCenter], 0.1f, position, worldScreenPosition);
                score = AvoidsOcclussion(score, position);
                score = HasSpace(score, position);
                score = IsVisible(score, position);

                // The comparison is strictly greater, so on ties the earlier offset wins, and a
                // position scoring 0 never replaces the starting score of 0.
                if(score > bestPosition.Score)
                {
                    bestPosition.Score = score;
                    bestPosition.Position = position;
                }
            }

            // Every factor is non-negative, so this branch is reached when no offset both had
            // space and was visible.
            if(bestPosition.Score <= 0)
            {
                return worldScreenCenter;
            }
            else
            {
                return bestPosition.Position;
            }
        }

        private float IsVisible(float score, IntVector position)
        {
            var worldPosition = Grid.GridToWorldPosition(position);
            var viewportPosition = IslandIsometryController.SceneRoot.IsoCamera.WorldToViewportPoint(worldPosition);

            // Positions outside the inner band of the viewport (x between 0.1 and 0.9, y between
            // 0.2 and 0.9) get 0, which rules them out.
            var isVisible = viewportPosition.x > 0.1f && viewportPosition.x < 0.9f && viewportPosition.y > 0.2f && viewportPosition.y < 0.9f;
            return isVisible ? score : 0;
        }

        /// <summary>
        /// For each of the left and right sides of the isoItem, get the occlusion score from that neighbour, if any.
        /// </summary>
        private float AvoidsOcclussion(float score, IntVector positionToEvaluate)
        {
            var occlussionScore = score;

            // Checks the Size cells in the column at x − 1, then the Size cells in the row at y −
            // 1, then the (-1,-1) corner, multiplying once per cell. Each cell holding an item of
            // size 2 or more costs ×0.65, so two such cells give about 0.42.
            for(var i = 0; i < config.Size; i++)
            {
                var neighbour = GridMap.IsoItemAt(positionToEvaluate + new IntVector(-1,i));
                occlussionScore *= OcclusionScore(neighbour);
            }

            for(var i = 0; i < config.Size; i++)
            {
                var neighbour = GridMap.IsoItemAt(positionToEvaluate + new IntVector(i,-1));
                occlussionScore *= OcclusionScore(neighbour);
            }

            var cornerNeighbour = GridMap.IsoItemAt(positionToEvaluate + new IntVector(-1,-1));
            occlussionScore *= OcclusionScore(cornerNeighbour);

            return occlussionScore;
        }

        private float OcclusionScore(IsoItemState state)
        {
            var empty = Weights[Weight.NextToEmptySpot];
            var occupied = Weights[Weight.NextToOccupiedSpot];

            // Empty cells and items of size 1 leave the score unchanged (×1).
            return (state == null || state.Config.Size < 2) ? empty : occupied;
        }

        private float HasSpace(float score, IntVector position)
        {
            // A blocked footprint zeroes the score; otherwise the score is boosted by 1.8.
            if(!GridMap.CanPlace(position, config.Size, null))
            {
                return 0;
            }

            return score * Weights[Weight.HasSpace];
        }

        private float SticksToTarget(float score, float weight, float falloff, IntVector position, IntVector target)
        {
            var pos = new Vector2(position.X, position.Y);
            var tgt = new Vector2(target.X, target.Y);

            // Exponential decay with distance: weight / e^(falloff × distance). For example,
            // falloff 0.5 at distance 2 divides by e ≈ 2.72, while the 0.1 falloff used for the
            // screen centre makes that pull much gentler.
            var scaledScore = (score * weight) / Mathf.Exp(falloff * (pos - tgt).magnitude);

            return scaledScore;
        }

        static IntVector[] GeneratedOffsets(int sizeX, int sizeY)
        {
            var offsets = new List<IntVector>(sizeX * sizeY);

            for(int offsetX = -sizeX / 2; offsetX < sizeX / 2; offsetX++)
            {
                for(int offsetY = -sizeY / 2; offsetY < sizeY / 2; offsetY++)
                {
                    offsets.Add(new IntVector(offsetX, offsetY));
                }
            }

            return offsets.ToArray();
        }

        private class PlacementScore
        {
            public IntVector Position;
            public float Score;

            public PlacementScore(IntVector position, float score)
            {
                Position = position;
                Score = score;
            }
        }
    }
}
