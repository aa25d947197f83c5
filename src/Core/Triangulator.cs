/*
 * Triangulates a polygon by ear clipping and returns the triangles as index triples into the input
 * array. Vertex indices are ordered counter-clockwise by the sign of the shoelace area. The loop
 * then repeatedly cuts off a convex corner whose triangle holds no other remaining vertex. Fewer
 * than three points give an empty array.
 */
using UnityEngine;
using System.Collections.Generic;	
using System;

namespace Alsanor.Adv5.Core
{
	public class Triangulator
	{
		private List<Vector2> m_points = new List<Vector2>();

		public Triangulator(Vector2[] points)
		{
			m_points = new List<Vector2>(points);
		}

		public int[] Triangulate()
		{
			List<int> indices = new List<int>();

			int n = m_points.Count;
			if (n < 3)
				return indices.ToArray();

			int[] V = new int[n];

			int i;
			// A positive area means the points run counter-clockwise with x to the right and y up;
			// otherwise the index order is reversed.
			if (Area() > 0)
			{
				for (i = 0; i < n; i++)
					V[i] = i;
			}
			else
			{
				for (i = 0; i < n; i++)
					V[i] = (n - 1) - i;
			}

			int nv = n;
			// Loop guard: if 2 × nv tries pass without a clip, the triangles found so far are
			// returned.
			int count = 2 * nv;  
			int m = 0; 
			for (int v = nv - 1; nv > 2; )
			{
				if ((count--) <= 0)
					return indices.ToArray();

				int u = v;
				if (nv <= u)
					u = 0;  
				v = u + 1;
				if (nv <= v)
					v = 0;  
				int w = v + 1;
				if (nv <= w)
					w = 0;  

				if (Snip(u, v, w, nv, V))
				{
					int a, b, c;
					a = V[u];
					b = V[v];
					c = V[w];

					indices.Add(a);
					indices.Add(b);
					indices.Add(c);
					m++;

					// Removes the clipped middle vertex from V by shifting the later entries down
					// one place.
					int s = v; 
					for (int t = v + 1; t < nv; t++)
					{
						V[s] = V[t];
						s++;
					}

					nv--;
					count = 2 * nv;
				}
			}

			// Reversing the whole list reverses each triple too, which turns counter-clockwise
			// triangles clockwise. Example: the square (0,0),(1,0),(1,1),(0,1) yields 3,0,1 and
			// then 1,2,3, returned as 3,2,1,1,0,3.
			indices.Reverse();

			return indices.ToArray();
		}

		private float Area()
		{
			int n = m_points.Count;
			float A = 0.0f;
			int p = n - 1;
			int q = 0;
			while(q < n)
			{
				Vector2 pval = m_points[p];
				Vector2 qval = m_points[q];
				A += pval.x*qval.y - qval.x*pval.y;
				p = q++;
			}
			return A*0.5f;
		}

		//Inside triangle evaluation. Returns true if P is inside ABC triangle or on one of its edges
		private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
		{
			float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
			float cCROSSap, bCROSScp, aCROSSbp;

			ax = C.x - B.x;
			ay = C.y - B.y;
			bx = A.x - C.x;
			by = A.y - C.y;
			cx = B.x - A.x;
			cy = B.y - A.y;
			apx = P.x - A.x;
			apy = P.y - A.y;
			bpx = P.x - B.x;
			bpy = P.y - B.y;
			cpx = P.x - C.x;
			cpy = P.y - C.y;

			aCROSSbp = ax*bpy - ay*bpx;
			cCROSSap = cx*apy - cy*apx;
			bCROSScp = bx*cpy - by*cpx;

			return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
		}

		private bool Snip(int u, int v, int w, int n, int[] V)
		{
			int p;
			Vector2 A = m_points[V[u]];
			Vector2 B = m_points[V[v]];
			Vector2 C = m_points[V[w]];
			// Rejects corners that turn clockwise or are near-degenerate, with a cross product
			// below Mathf.Epsilon.
			if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
				return false;
			for (p = 0; p < n; p++)
			{
				// Any other remaining vertex inside the candidate triangle, or on its edge, blocks
				// the ear.
				if ((p == u) || (p == v) || (p == w))
					continue;
				Vector2 P = m_points[V[p]];
				if (InsideTriangle(A, B, C, P))
					return false;
			}
			return true;
		}
	}
}
