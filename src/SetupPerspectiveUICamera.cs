/*
 * On Start, moves the canvas plane and the canvas's world camera so that the view at the plane is
 * referenceResolution.x units wide; canvas.worldCamera must already be set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasScaler))]
public class SetupPerspectiveUICamera : MonoBehaviour
{
	void Start()
	{
		Canvas canvas = GetComponent<Canvas>();
		CanvasScaler scaler = GetComponent<CanvasScaler>();

		var camera = canvas.worldCamera;
		
		// The view height at distance d is 2·d·tan(fov/2), and the width is that times aspect.
		// Example: width 1920, aspect 16:9 and a 60 degree field of view give about 935.
		float planeDistance = scaler.referenceResolution.x / camera.aspect / (2.0f * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
		canvas.planeDistance = planeDistance;

		{
			var newPos = camera.transform.localPosition;
			// Sets the camera's local z to -(d - 100) and puts the far plane 10 beyond the canvas
			// distance.
			newPos.z = (planeDistance - 100) * -1;
			camera.transform.localPosition = newPos;
			camera.farClipPlane = planeDistance + 10;
		}
	}
}
