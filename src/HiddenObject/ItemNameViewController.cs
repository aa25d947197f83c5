/*
 * Controls one item-name card. DisplayInitial fills an empty card at once; Display swaps the item
 * immediately but waits for the animator's dispatcher event to update the label, marking the card
 * as animating until then. UntouchedCounter counts how many times other cards changed item while
 * this one stayed, and the hint button picks from it. The visibility methods recolor the label and
 * background for on-screen, off-screen or inactive items.
 */
using NLog;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject {
  public class ItemNameViewController {
    private ItemNameView view;
    /// <summary>
    /// True from Display until UpdateCard runs; IsActiveItem reports false during that time.
    /// </summary>
    private bool animating = false;
    private readonly Log Log = Log.Logger<ItemNameViewController>();
    private Color originalNameTextColor;
    private static readonly int DisplayTrigger = Animator.StringToHash("display");
    private static readonly int NewItemNameTrigger = Animator.StringToHash("new_item");
    private static readonly int EmptyTrigger = Animator.StringToHash("empty");

    [Inject]
    public LocalisationService LocalisationService { get; set; }

    public bool IsEmpty {
      get => Item == null;
    }

    public bool IsActiveItem {
      // Short-circuits on animating, so Item is not queried mid-swap.
      get => !animating && Item.IsActiveItem();
    }

    public SceneItem Item { get; private set; }

    public int UntouchedCounter { get; private set; }

    public void Init(ItemNameView view) {
      this.view = view;
      UntouchedCounter = 0;
      Item = null;
      // Captured so SetItemVisible can restore the label after dimming.
      originalNameTextColor = view.NameText.color;
      ChangeText(string.Empty);
    }

    public void DisplayInitial(SceneItem item) {
      Item = item;
      ChangeText(GetLocalizedItemName(item));
      ShowClue(IsItemClue(item));
      view.Animator.SetTrigger(DisplayTrigger);
    }

    /// <summary>
    /// Item changes before the animation, so IsEmpty, Contains and card lookups see the new item
    /// while the old label is still shown.
    /// </summary>
    public void Display(SceneItem item) {
      Item = item;
      view.AnimationEventDispatcher.OnAction += UpdateCard;
      view.Animator.SetTrigger(NewItemNameTrigger);
      animating = true;

      // A null item also fires the empty trigger, leaving the card blank.
      if (item == null) {
        view.Animator.SetTrigger(EmptyTrigger);
      }
    }

    public void ResetUntouchedCounter() {
      UntouchedCounter = 0;
    }

    public void IncrementUntouchedCounter() {
      UntouchedCounter += 1;
      // Reads Item.name, so this runs only on occupied cards, as the caller skips empty ones.
      Log.Debug($"{Item.name} (Age: {UntouchedCounter})");
    }

    public bool Contains(SceneItem item) {
      return Item == item;
    }

    private void ChangeText(string text) {
      view.NameText.text = text;
    }

    private void ShowClue(bool isClue) {
      view.ClueBackground.gameObject.SetActive(isClue);
    }

    private void UpdateCard() {
      animating = false;
      view.AnimationEventDispatcher.Dispose();
      // The label is read from Item when the event fires; a null item gives empty text and no clue
      // backing.
      ChangeText(GetLocalizedItemName(Item));
      ShowClue(IsItemClue(Item));
    }

    public Vector3 GetWorldPosition() {
      return view.transform.position;
    }

    public void SetItemVisible(bool isVisible) {
      // Off-screen sets the label to ItemOffScreenTextColor and the background alpha to 0.25;
      // on-screen restores the original color and full alpha.
      view.NameText.color = isVisible == false ? view.ItemOffScreenTextColor : originalNameTextColor;
      var imageAlpha = isVisible == false ? 0.25f : 1f;
      view.BackgroundImage.Alpha(imageAlpha);
    }

    public void SetItemInactive() {
      view.NameText.color = view.ItemOffScreenTextColor;
      view.BackgroundImage.Alpha(1f);
    }

    private string GetLocalizedItemName(SceneItem item) {
      return item == null ? string.Empty : LocalisationService.GetHOItemName(item.name);
    }

    private bool IsItemClue(SceneItem item) {
      return item == null ? false : item.IsClue();
    }
  }
}
