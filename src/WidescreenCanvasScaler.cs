/*
 * On Awake, sets the CanvasScaler's width-or-height match so that screens wider than
 * SceneConstants.MaxReferenceAspect shift towards matching height, and narrower screens keep 0,
 * which matches width.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(CanvasScaler))]
[RequireComponent(typeof(Canvas))]
public class WidescreenCanvasScaler : MonoBehaviour
{
    private CanvasScaler canvasScaler;

    public CanvasScaler CanvasScaler
    {
        get
        {
            if (canvasScaler == null)
            {
                canvasScaler = GetComponent<CanvasScaler>();
            }

            return canvasScaler;
        }
    }

    private void Awake()
    {
        UpdateCanvasScaler();
    }

    private void UpdateCanvasScaler()
    {
        float ratio = (float)Screen.width / Screen.height;
        float matchWidthOrHeight = 0f;

        if (ratio > Alsanor.Adv5.Core.SceneConstants.MaxReferenceAspect)
        {
            Vector2 referenceResolution = CanvasScaler.referenceResolution;
            Vector2 lowerReference = new Vector2(referenceResolution.x, referenceResolution.x / ratio);
            Vector2 upperReference = new Vector2(referenceResolution.y * ratio, referenceResolution.y);

            float maxReferenceRatio = referenceResolution.x / Alsanor.Adv5.Core.SceneConstants.MaxReferenceAspect;
            // Log2 blend between the height when matching width and the reference height; at
            // exactly MaxReferenceAspect the numerator is 0, so the value starts at 0 with no
            // jump, and clamping keeps it in 0..1.
            matchWidthOrHeight = Mathf.Clamp01((Mathf.Log(maxReferenceRatio, 2f) - Mathf.Log(lowerReference.y, 2f)) / (Mathf.Log(upperReference.y, 2f) - Mathf.Log(lowerReference.y, 2f)));
        }

        // The local position is saved before the scaler changes and written back afterwards, so
        // the canvas transform stays where it was.
        Vector3 localPosition = transform.localPosition;

        CanvasScaler.matchWidthOrHeight = matchWidthOrHeight;

        transform.localPosition = localPosition;
    }
}
