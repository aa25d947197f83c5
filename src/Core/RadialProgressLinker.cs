/*
 * Moves this object around a circle centred on a radial Image so it tracks the fill edge; the
 * radius is fixed at Start from the object's starting distance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class RadialProgressLinker : MonoBehaviour
    {
        public Image ProgressBar;

        private Vector3 center;
        private float radius;

        private float cachedProgress;

        public void Start()
        {
            center = ProgressBar.transform.position;
            radius = (transform.position - ProgressBar.transform.position).magnitude;
        }


        public void Update()
        {
            // cachedProgress starts at 0, so a fill that stays at zero never repositions the
            // object.
            if (ProgressBar.fillAmount != cachedProgress)
            {
                UpdatePosition(ProgressBar.fillAmount);
                cachedProgress = ProgressBar.fillAmount;
            }
        }

        private void UpdatePosition(float progress)
        {
            // Sine for x and cosine for y put 0 at the top and go clockwise, so 0.25 lands at the
            // right.
            float progressAngleRad = progress * Mathf.PI * 2;
            float xPosition = center.x + Mathf.Sin(progressAngleRad) * radius;
            float yPosition = center.y + Mathf.Cos(progressAngleRad) * radius;
            transform.position = new Vector3(xPosition, yPosition, transform.position.z);
        }
    }
}
