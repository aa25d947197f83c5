/*
 * Holds one slot's state and visuals: which pickup it holds, whether that pickup is collected, and
 * the item image's position and scale. Show stores the pickup and its inventory sprite and makes
 * the slot visible but not yet collected. Collect marks the slot and fires its trigger. Consume
 * clears everything and hides the slot.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class SlotViewController
    {
        public PickupComponent Pickup { get; private set; }
        public bool IsCollected { get; private set; }
        /// <summary>
        /// Looked up on every access. The drag code uses it as the reference rectangle for pointer
        /// conversion, while MoveTo moves only the item image inside it.
        /// </summary>
        public RectTransform RectTransform { get { return view.GetComponent<RectTransform>(); } }

        private SlotView view;
        private int collectTrigger;

        public void Init(SlotView view, int collectTrigger)
        {
            this.view = view;
            this.collectTrigger = collectTrigger;
        }

        public bool Contains(SlotView view)
        {
            return this.view == view;
        }

        public bool HasPickup()
        {
            return Pickup != null;
        }

        public void Show(PickupComponent pickup)
        {
            IsCollected = false;
            Pickup = pickup;
            view.ItemImage.sprite = Pickup.GetSpriteForInventory();
            view.ItemImage.gameObject.SetActive(true);
            view.gameObject.SetActive(true);
        }

        public void Consume()
        {
            // Clears the pickup and the collected flag and snaps the image back before the slot is
            // hidden.
            Reset();
            view.ItemImage.sprite = null;
            view.ItemImage.gameObject.SetActive(false);
            view.gameObject.SetActive(false);
        }

        private void Reset()
        {
            Pickup = null;
            IsCollected = false;
            ResetTransform();
        }

        public void MoveTo(Vector2 position)
        {
            RectTransform rectTransform = view.ItemImage.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = position;
        }

        public void ResetTransform()
        {
            // Undoes both the MoveTo offset and the BeginDrag scale-up to 1.1.
            view.ItemImage.rectTransform.anchoredPosition = Vector3.zero;
            view.ItemImage.transform.localScale = Vector3.one;
        }

        public void Collect()
        {
            IsCollected = true;
            view.Animator.SetTrigger(collectTrigger);
        }

        public void BeginDrag()
        {
            // Scales the item to 1.1 over 0.2 s as drag feedback; it stays scaled until
            // ResetTransform runs.
            view.ItemImage.transform.DOScale(1.1f, 0.2f).SetEase(Ease.InBack);
        }

        public Vector3 Position()
        {
            return view.transform.position;
        }
    }
}
