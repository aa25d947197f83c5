/*
 * Dragging moves the scene camera against the pointer delta, so the scene follows the finger, then
 * clamps and syncs cameras.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject
{

	public class HiddenObjectSceneGestureController : SceneGestureController {

		public void OnDrag(PointerEventData eventData) {
			sceneCamera.TranslateInScreenSpace(-eventData.delta);
			ClampCameraToScreenBounds();
			UpdateOtherCameras();
		}
	}
}
