/*
 * Makes an object drift around its starting local position along a figure-eight path that slowly
 * spins. Each card gets a random starting angle, and the motion grows in over the first second.
 */
using System;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class CardHovering : MonoBehaviour
    {
        public float Speed = 0.4f;
        public float size = 7f;
        private float fadeIn, t, cos, sin, dx, dy, startAngle;
        private Vector2 pos = Vector2.zero;
        private Vector3 originPos = Vector3.zero;

        private void Start()
        {
            originPos = gameObject.transform.localPosition;
            startAngle = UnityEngine.Random.Range(0, Mathf.PI * 2);
        }

        private void Update()
        {
            t = (Time.time * Speed);
            pos.x = Mathf.Sin(2 * t) * size;
            pos.y = Mathf.Cos(t) * size * Mathf.PI;
            // fadeIn grows by deltaTime each frame, so Clamp01 scales the offset from 0 up to full
            // size over one second. Rotate returns the rotated 2D point with z = 0.
            transform.localPosition = originPos + Rotate(pos, Vector2.zero, startAngle + t) * Mathf.Clamp01(fadeIn);
            fadeIn += Time.deltaTime;
        }

        public Vector3 Rotate(Vector2 point, Vector2 pivot, float angle)
        {
            cos = Mathf.Cos(angle);
            sin = Mathf.Sin(angle);
            dx = point.x - pivot.x;
            dy = point.y - pivot.y;

            // Apply the rotation
            point.x = cos * dx - sin * dy + pivot.x;
            point.y = sin * dx + cos * dy + pivot.y;
            return point;
        }
    }
}
