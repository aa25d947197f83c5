/*
 * Scene root holding inspector-assigned references that HiddenObjectUIController reads: the card
 * prefab and container, buttons, hint views, the missed-tap marker, and the top and bottom bars it
 * slides.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.HiddenObject {
  public class HiddenObjectUIRoot : SceneRoot<HiddenObjectUIRoot, HiddenObjectUIController> {
    public ItemNameView ItemNameViewPrefab;
    public SpriteRenderer ChestPrefab;
    public Transform ItemNameContainer;
    public Button PauseButton;
    public BonusBarView BonusBar;
    public HintButtonView HintButton;
    public HintView Hint;
    public DrawerView Drawer;
    public RectTransform MissedTouch;
    public Animator MissedTouchAnimator;
    public Transform CollectedItemTextPrototype;
    /// <summary>
    /// HideUI waits until this container has no children before disabling the canvas.
    /// </summary>
    public Transform CollectedItemTextContainer;
    public RectTransform TopUI;
    public RectTransform BottomUI;
    public FullscreenButtonView FullscreenButtonView;
  };
}
