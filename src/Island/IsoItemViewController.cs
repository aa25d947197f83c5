/*
 * Drives the scene view of one placed island item. Init must run first: it stores the view and
 * item state, then applies the sprite animation, world position and sorting order. Later calls
 * adjust sprites, colliders and ground tiles. Select and Deselect coordinate the selection view
 * controller, ground tile fades, a lift tween and a looping highlight. The three tween sequences
 * are kept in fields, and each is killed before its replacement starts.
 */
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Services.Extensions;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class IsoItemViewController
    {
        [Inject]
        public SelectionViewController SelectionViewController { private get; set; }

        [Inject]
        public GridMap GridMap { private get; set; }

        public IsoItemView View { get; private set; }
        public IsoItemState IsoItem { get; private set; }

        private Sequence selectionHighlightSequence;
        private Sequence unselectableSequence;
        private Sequence groundTileSequence;

        public void Init(IsoItemView view, IsoItemState isoItem)
        {
            Init(view, isoItem, new Sprite[0]);
        }

        public void Init(IsoItemView view, IsoItemState isoItem, Sprite[] frames)
        {
            IsoItem = isoItem;
            View = view;

            Setup(frames);
        }

        /// <summary>
        /// Re-enables the item renderer, which SetItemVisible may have turned off, then applies
        /// frames, position and sorting in that order.
        /// </summary>
        protected virtual void Setup(Sprite[] frames)
        {
            View.Item.enabled = true;
            SetAnimation(frames);
            SetPosition(Grid.GridToWorldPosition(IsoItem.Origin));
            SetSortingOrder(Grid.SortingOrder(IsoItem));

            UpdateName();
        }

        public virtual void Dispose()
        {
            // Ground tiles are separate objects parented to the container given to AddGroundTile,
            // so they are destroyed explicitly before the view itself.
            foreach (var groundTile in View.GroundTiles)
            {
                groundTile.DestroyOwner();
            }

            View.DestroyOwner();
        }

        public void SetSprite(Sprite sprite)
        {
            View.Item.sprite = sprite;
        }

        public void SetShadowSprite(Sprite sprite)
        {
            View.Shadow.sprite = sprite;
        }

        public void SetAnimation(Sprite[] frames)
        {
            View.Animator.Play(frames, IsoItem.Config.Animation);
        }

        public void AddCollider(Collider2D colliderObject)
        {
            // The collider asset is instantiated and parented under the item sprite. Its local
            // transform is then reset so the hit shape lines up with the sprite.
            var collider = Object.Instantiate(colliderObject);

            collider.transform.SetParent(View.Item.transform);

            collider.transform.localPosition = Vector3.zero;
            collider.transform.localScale = Vector3.one;
            collider.transform.eulerAngles = Vector3.zero;
        }

        public void AddGroundTile(Sprite sprite, Transform container)
        {
            // One tile per covered cell, so a size 2 item gets 4 tiles. New tiles are appended to
            // the existing GroundTiles list.
            for (var i = 0; i < IsoItem.Config.Size * IsoItem.Config.Size; i++)
            {
                var tile = new GameObject().AddComponent<SpriteRenderer>();
                tile.sprite = sprite;
                tile.transform.SetParent(container);
                View.GroundTiles.Add(tile);
            }

            PositionGroundTiles();
        }

        /// <summary>
        /// White tint at 55% alpha, applied to the shadow whenever sorting is set.
        /// </summary>
        private static readonly Color ShadowAlpha = new Color(1f, 1f, 1f, 0.55f);

        public virtual void SetSortingOrder(int sortingOrder)
        {
            // Ground tiles and the shadow get fixed absolute orders of 1 and 2, so the base order
            // passed in does not affect them.
            foreach (var groundTile in View.GroundTiles)
            {
                groundTile.sortingOrder = IsoItemSortingOrder.GroundSortingOrder;
            }

            View.Shadow.sortingOrder = IsoItemSortingOrder.ShadowSortingOrder;
            View.Shadow.color = ShadowAlpha;

            // A non-zero config override replaces the grid order, unless the incoming order is the
            // grid maximum, which is kept. Example: override 50 with base 200 gives item 50,
            // animation 52 and top particles 57. An override of zero counts as none.
            if (IsoItem.Config.SortingOrderOverride != default(int) && sortingOrder != Grid.SortingOrderMax())
            {
                sortingOrder = IsoItem.Config.SortingOrderOverride;
            }

            View.Item.sortingOrder = sortingOrder + IsoItemSortingOrder.Default;
            View.Animator.SpriteRenderer.sortingOrder = sortingOrder + IsoItemSortingOrder.Animation;

            if (View.TopItemParticles != null)
            {
                View.TopItemParticles.GetComponent<Renderer>().sortingOrder = sortingOrder + IsoItemSortingOrder.ConstructionParticles;
            }
        }

        public int GetSortingOrder()
        {
            // Returns the order actually applied, so it already includes any config override.
            // Select and ValidatePosition pass it to the selection controller.
            return View.Item.sortingOrder;
        }

        public void SetPosition(Vector3 worldPosition)
        {
            View.transform.position = worldPosition;
            // The selection controller is positioned from the item's TempPosition, not from the
            // world position passed in.
            SelectionViewController.UpdatePosition(IsoItem.TempPosition, IsoItem.Config.Size);
        }

        public virtual Vector3 GetViewCenterPosition()
        {
            // Without a sprite, the pivot position is returned. Otherwise the sprite's local
            // bounds centre is added to the pivot.
            if(!AssertExtensions.IsNotNull(View.Item.sprite))
                return View.transform.position;

            return View.transform.position + View.Item.sprite.bounds.center;
        }

        public virtual void Select()
        {
            // Regions and landmarks only get the highlight. Other items also hide their shadow and
            // ground tiles, show placement validation and lift up.
            if (IsoItem.Config.Category != IsoItemCategory.Region && IsoItem.Config.Category != IsoItemCategory.Landmark)
            {
                View.Shadow.gameObject.SetActive(false);
                HideGroundTiles();
                var validation = GridMap.ValidatedPositions(IsoItem.Origin, IsoItem.Config.Size, IsoItem);
                SelectionViewController.Select(IsoItem);
                SelectionViewController.SetValid(validation, GetSortingOrder());
                ItemLiftUp();
            }

            HighlightItem();
        }

        public virtual void Deselect()
        {
            // Here only regions are excluded, so landmarks also reactivate the shadow, deselect,
            // fade ground tiles in and set down.
            if (IsoItem.Config.Category != IsoItemCategory.Region)
            {
                View.Shadow.gameObject.SetActive(true);
                SelectionViewController.Deselect();
                DisplayGroundTiles();
                ItemSetDown();
            }

            RemoveItemHighlight();

            // Moves the view back to the world position of the item's origin.
            SetPosition(Grid.GridToWorldPosition(IsoItem.Origin));
            UpdateName();
        }

        public void ShowUnselectable()
        {
            // The previous flash is killed first, so two flashes never run on the item at once.
            unselectableSequence.SafeKill(true);

            // A 0.2 s flash: the colour dips to light grey over 0.1 s and returns to white over
            // 0.1 s. A 3% inward punch of the scale runs in parallel from time 0.
            unselectableSequence = DOTween.Sequence()
                                          .Append(View.Item.DOColor(new Color(0.9f, 0.9f, 0.9f), 0.1f))
                                          .Append(View.Item.DOColor(Color.white, 0.1f))
                                          .Insert(0f, View.Item.transform.DOPunchScale(Vector3.one * -0.03f, 0.2f, 1, 0.2f));
        }

        public void SetActive(bool active)
        {
            View.gameObject.SetActive(active);
        }

        public void ValidatePosition(IntVector position)
        {
            // Validates the given cell rather than the stored origin, for a footprint of the
            // item's size.
            var validation = GridMap.ValidatedPositions(position, IsoItem.Config.Size, IsoItem);
            SelectionViewController.SetValid(validation, GetSortingOrder());
        }

        public void SetItemVisible(bool visible)
        {
            // Toggles renderers only, so the game object, its ground tiles and its colliders stay
            // active.
            View.Item.enabled = visible;
            View.Shadow.enabled = visible;
            View.Animator.SpriteRenderer.enabled = visible;
        }

        private void HideGroundTiles()
        {
            // Tiles are repositioned before fading so they line up with the current origin.
            PositionGroundTiles();
            groundTileSequence.SafeKill(true);
            groundTileSequence = DOTween.Sequence();
            foreach (var groundTile in View.GroundTiles)
            {
                // Joined tweens run together. Each tile fades out over 0.05 s after a random delay
                // of 0.01 to 0.02 s, giving a slight stagger.
                groundTileSequence.Join(groundTile.DOFade(0f, 0.05f).SetDelay(Random.Range(0.01f, 0.02f)));
            }
        }

        private void ItemLiftUp()
        {
            // Only movable items lift. The item and animation renderers rise 30 local units over
            // 0.3 s, together with the selection view.
            if (IsoItem.Config.Behaviour.CanBeMoved)
            {
                View.Item.transform.DOLocalMoveY(30f, 0.3f);
                View.Animator.SpriteRenderer.transform.DOLocalMoveY(30f, 0.3f);
                SelectionViewController.LiftUp();
            }
        }

        private void ItemSetDown()
        {
            if (IsoItem.Config.Behaviour.CanBeMoved)
            {
                View.Item.transform.DOLocalMoveY(0f, 0.3f);
                View.Animator.SpriteRenderer.transform.DOLocalMoveY(0f, 0.3f);
                SelectionViewController.SetDown();
            }
        }

        private void HighlightItem()
        {
            selectionHighlightSequence.SafeKill(true);
            selectionHighlightSequence =
                DOTween.Sequence()
                       .Append(View.Item.DOColor(View.SelectionColor, 0.9f).SetEase(Ease.InOutCubic))
                       .SetLoops(-1, LoopType.Yoyo);
        }

        private void RemoveItemHighlight()
        {
            selectionHighlightSequence.SafeKill(true);
            View.Item.color = Color.white;
        }

        private void DisplayGroundTiles()
        {
            groundTileSequence.SafeKill(true);
            PositionGroundTiles();
            groundTileSequence = DOTween.Sequence();
            foreach (var groundTile in View.GroundTiles)
            {
                // Fade-in is slower than fade-out: 0.15 s after a random delay of 0.01 to 0.05 s.
                groundTileSequence.Join(groundTile.DOFade(1f, 0.15f).SetDelay(Random.Range(0.01f, 0.05f)));
            }
        }

        private void PositionGroundTiles()
        {
            var groundTileSize = IsoItem.Config.Size;

            // Tiles are laid out row by row from the origin. For size 2 they go to offsets (0,0),
            // (1,0), (0,1), (1,1), and any further tiles continue onto later rows.
            int x = 0, y = 0;

            foreach (var groundTile in View.GroundTiles)
            {
                groundTile.transform.position = Grid.GridToWorldPosition(new IntVector(IsoItem.Origin.X + x, IsoItem.Origin.Y + y));

                if (++x >= groundTileSize)
                {
                    x = 0;
                    y++;
                }
            }
        }

        private void UpdateName()
        {
        }
    }
}
