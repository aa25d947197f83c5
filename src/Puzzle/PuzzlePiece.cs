/*
 * Holds one piece of a puzzle template as serialized data: its id, a position, the ids of the
 * pieces it joins, and the arrays CreateMesh builds its mesh from.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Puzzle
{
	[Serializable]
	public class PuzzlePiece
	{
		[SerializeField]
		private int id;
		[SerializeField]
		private Vector2 position;
		[SerializeField]
		private Vector3[] verticies;
		[SerializeField]
		private int[] triangles;
		[SerializeField]
		private Vector2[] uv;
		/// <summary>
		/// Ids of the pieces this one joins. PuzzleController resolves them through the template.
		/// </summary>
		[SerializeField]
		private int[] connections;

		public PuzzlePiece(int id, Vector2 position, Vector3[] verticies, int[] triangles, Vector2[] uv, int[] connections)
		{
		    this.id = id;
		    this.position = position;
		    this.verticies = verticies;
		    this.triangles = triangles;
		    this.uv = uv;
		    this.connections = connections;
		}

		public int Id
		{
			get { return id; }
		}

		public Vector2 Position
		{
			get { return position; }
		}

		public int[] Connections
		{
			get { return connections; }
		}

		/// <summary>
		/// Each call builds a new Mesh from the stored arrays. Vertices are assigned before
		/// triangles so the triangle indices point at existing vertices.
		/// </summary>
		public Mesh CreateMesh()
		{
		    Mesh mesh = new Mesh
		    {
                vertices = verticies,
                triangles = triangles,
                uv = uv
		    };

		    return mesh;
        }
	}
}
