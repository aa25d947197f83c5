/*
 * Drives a drawer that can hold a chest: Init hides it, SetOpen shows it and moves an open counter
 * in its animator, and the chest image can be swapped, shown and punched in on arrival.
 * GetWorldPosition maps the drawer from UI space into scene space through screen coordinates.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
public class DrawerViewContoller
{
	[Inject]
	public HiddenObjectSceneController HiddenObjectSceneController { get; set; }
	
	[Inject]
	public HiddenObjectUIController HiddenObjectUIController { get; set; }

	static readonly int openCountParameter = Animator.StringToHash("OpenCount");
	
	DrawerView view;

	public void Init(DrawerView view)
	{
		this.view = view;
		view.DrawerContainer.SetActive(false);
	}

	public void SetOpen(bool isOpen)
	{
		view.DrawerContainer.SetActive(true);
		var count = view.Animator.GetInteger(openCountParameter);
		// A counter rather than a flag: two opens need two closes to return it to its starting
		// value.
		count += !isOpen ? -1 : 1;
		view.Animator.SetInteger(openCountParameter, count);
	}

	public void SetChestActive(bool active) {
		view.GiftImage.transform.localScale = Vector3.one;
		view.GiftImage.gameObject.SetActive(active);
	}

	public void SetChestSprite(Sprite sprite) {
		view.GiftImage.sprite = sprite;
	}

	public Vector2 GetWorldPosition()
	{
		Vector3 screenPoint = HiddenObjectUIController.SceneRoot.Canvas.worldCamera.WorldToScreenPoint(view.DrawerContainer.transform.position);
		return HiddenObjectSceneController.SceneRoot.Camera.ScreenToWorldPoint(screenPoint);
	}

	public Tween PlayChestArrival(float duration) {
		return view.GiftImage.transform.DOPunchScale(view.GiftImage.transform.localScale, duration, 1, 0.25f);
	}
}
}
