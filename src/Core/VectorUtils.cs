// The game's curved fly paths (for DOPath): points of a quadratic Bezier curve from 'from' to 'to' whose middle bends
// sideways by a share of the distance, to the left (BezierCurve), the right (ReverseBezierCurve) or by chance.
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class VectorUtils
    {
        private const int Points = 10;
        private const float Bend = 0.3f;

        public static Vector3[] BezierCurve(Vector3 from, Vector3 to)
        {
            return Curve(from, to, Bend);
        }

        public static Vector3[] ReverseBezierCurve(Vector3 from, Vector3 to)
        {
            return Curve(from, to, -Bend);
        }

        public static Vector3[] RandomBezierCurve(Vector3 from, Vector3 to)
        {
            return Curve(from, to, Random.Range(-Bend, Bend));
        }

        private static Vector3[] Curve(Vector3 from, Vector3 to, float bend)
        {
            var direction = to - from;
            var side = new Vector3(-direction.y, direction.x, 0f);
            var control = (from + to) / 2f + side * bend;
            var points = new Vector3[Points];
            for (var i = 0; i < Points; i++)
            {
                var t = (i + 1) / (float)Points;
                points[i] = (1 - t) * (1 - t) * from + 2 * (1 - t) * t * control + t * t * to;
            }
            return points;
        }
    }
}
