using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// Utility class for converting positions between the grid and the world.
	/// The grid space uses integers, while the world space works with floats and is isometric.
	/// Each grid tile is (currently) 85 x 106 world units.
	/// Most isoitems will start at an integer grid position.
	/// </summary>
	public static class Grid
	{
		/// <summary>
		/// The grid is 130 x 130 tiles. Fields below are derived from this one, and static
		/// initializers run in textual order, so these fields must stay declared before the ones
		/// that use them.
		/// </summary>
		public static IntVector Tiles = new IntVector(130, 130);
		public static Vector2 TileLength = new Vector2(85, 106);
		private static Vector2 Angle = new Vector2(48.4f, 159.4f);
		private static Vector2 WorldToGridOffset = new Vector2(6041f, -3974f);
		private static Vector2 GridWorldSize = new Vector2(Tiles.X * TileLength.x, Tiles.Y * TileLength.y);
		private static Vector2 GridLogicalSize = new Vector2(Tiles.X, Tiles.Y);
		/// <summary>
		/// World size divided by tile count gives back TileLength: 130 * 85 / 130 = 85 and 130 *
		/// 106 / 130 = 106.
		/// </summary>
		private static Vector2 GridScale = new Vector2(GridWorldSize.x / GridLogicalSize.x, GridWorldSize.y / GridLogicalSize.y);
		/// <summary>
		/// One grid step along x moves 85 world units at 48.4 degrees. One step along y moves 106
		/// units at 159.4 degrees.
		/// </summary>
		private static Vector2 DirectionX = AngleToVector(Angle.x, GridScale.x);
		private static Vector2 DirectionY = AngleToVector(Angle.y, GridScale.y);

		public static Vector3 GridToWorldPosition(IntVector worldPosition)
		{
			return GridToWorldPosition(new Vector2(worldPosition.X, worldPosition.Y));
		}

		public static Vector3 GridToWorldPosition(Vector2 worldPosition)
		{
			var result = Vector3.zero;
			// Grid (0,0) maps to the offset (6041, -3974). Each grid unit adds one DirectionX or
			// DirectionY step.
			result.x = WorldToGridOffset.x + worldPosition.x * DirectionX.x + worldPosition.y * DirectionY.x;
			result.y = WorldToGridOffset.y + worldPosition.x * DirectionX.y + worldPosition.y * DirectionY.y;
			result.z = -1f;
			return result;
		}

		public static IntVector WorldToGridPosition(Vector2 worldPosition)
		{
			// Using the 'Law of Sines' we can calculate the distance to the 2 grid axis
			var diff = worldPosition - WorldToGridOffset;
			// Splits diff into lengths along the two axis directions, then divides by the tile
			// scale to get tile counts. Both calls use the enclosing angle 48.4 - 159.4 = -111
			// degrees.
			var x = GetSideLength(diff.magnitude, Angle.x - Angle.y, (VectorToAngle(diff) - Angle.y)) / GridScale.x;
			var y = GetSideLength(diff.magnitude, Angle.x - Angle.y, (Angle.x - VectorToAngle(diff))) / GridScale.y;
			// For negative results we need to move one further to the left
			if (x < 0) x--;
			// For example, -0.3 becomes -1.3 before the conversion.
			if (y < 0) y--;
			return new IntVector(x, y);
		}

		///<summary>
		/// Gets the grid position from a screen position (for example, a mouse click), with regards to a particular camera.
		/// </summary>
		public static IntVector ScreenToGridPosition(Vector2 screenPosition, Camera camera)
		{
			var worldPosition = camera.ScreenToWorldPoint(screenPosition);
			// The Vector3 is converted to Vector2, so its z is dropped.
			return Grid.WorldToGridPosition(worldPosition);
		}

		///<summary>
		/// Gets the screen position from a grid position, with regards to a particular camera.
		/// </summary>
		public static Vector2 GridToScreenPosition(Vector2 gridPosition, Camera camera)
		{
			var worldPosition = Grid.GridToWorldPosition(gridPosition);
			// The screen point's depth is dropped by the Vector2 conversion.
			return camera.WorldToScreenPoint(worldPosition);
		}

		///<summary>
		/// Gets the center position of the screen in grid space, given a camera and its viewing position
		/// </summary>
		public static IntVector ScreenCenterToGridPosition(Camera camera)
		{
			var screenPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
			return Grid.ScreenToGridPosition(screenPosition, camera);
		}

		/// <summary>
		/// Calculates the screen position for an item of a particular origin and size
		/// This translates from the bottom-left corner (origin) to the center position (using the square approximation as described below)
		/// </summary>
		public static IntVector CenteredGridPosition(IntVector position, int size)
		{
			// Single-tile items keep their origin unchanged.
			if (size == 1)
			{
				return position;
			}
			// For position (10,10) and size 3 this is the rect (7,7,3,3), with center (8.5,8.5)
			// before ToIntVector.
			var gridShape = new Rect(position.X - size, position.Y - size, size, size);
			var gridCenter = gridShape.center;
			return gridCenter.ToIntVector();
		}

		/// <summary>
		/// Calculates the screen position for an item of a particular origin and size
		/// This translates from the bottom-left corner (origin) to the top-right corner (last grid point) (using the square approximation as described below)
		/// </summary>
		public static Vector2 CenteredScreenPosition(IntVector position, int size, Camera camera)
		{
			// size / 2 is integer division. Sizes 2 and 3 both give an offset of 1.5.
			var gridCenter = new Vector2(position.X + size / 2 + 0.5f, position.Y + size / 2 + 0.5f);
			return GridToScreenPosition(gridCenter, camera);
		}

		///<summary>
		/// Gets an object's sorting order, given its position and size.
		/// </summary>
		public static int SortingOrder(IntVector position, int size)
		{
			// Uses the footprint's far y edge. For (0,0) with size 1, invertedY is 129 and x is
			// 130, which gives 259 * 10 + 1 = 2591.
			var invertedY = Tiles.Y - (position.Y + size);
			var x = Tiles.X - position.X;
			// The diagonal sum is weighted ten times; the difference separates tiles on the same
			// diagonal.
			return (x + invertedY) * 10 + (x - invertedY);
		}

		///<summary>
		/// Gets an iso item's sorting order, given its state.
		/// </summary>
		public static int SortingOrder(IsoItemState isoItem)
		{
			return SortingOrder(isoItem.Origin, isoItem.Config.Size);
		}

		///<summary>
		/// Gets the sorting order of the topmost grid coordinate (Tiles.X, Tiles.Y)
		/// </summary>
		public static int SortingOrderMax()
		{
			// The cast truncates toward zero.
			return (int)GridToWorldPosition(new IntVector(Tiles.X, Tiles.Y)).y;
		}

		///<summary>
		/// Gets the sorting order of the lowest grid coordinate (0,0)
		/// </summary>
		public static int SortingOrderMin()
		{
			// Grid (0,0) lands on the offset, so this returns -3974.
			return (int)GridToWorldPosition(new IntVector(0, 0)).y;
		}

		///<summary>
		///	Position used by UI elements to anchor themselves in the world
		///	For example, an object's build panel
		/// </summary>
		public static Vector3 WorldPositionUsingAlignment(IntVector origin, int size, Alignment alignment)
		{
			var result = Vector3.zero;
			var gridBottomLeft = (Vector2)GridToWorldPosition(origin);
			var gridTopRight = (Vector2)GridToWorldPosition(new IntVector(origin.X + size, origin.Y + size));
			var gridWidth = gridTopRight.x - gridBottomLeft.x;
			var gridHeight = gridTopRight.y - gridBottomLeft.y;
			// Rect.center is position + size / 2, so it stays the midpoint of both corners even
			// when gridWidth comes out negative.
			var gridShape = new Rect(gridBottomLeft, new Vector2(gridWidth, gridHeight));

			switch (alignment)
			{
				case Alignment.Center:
					result = gridShape.center;
					break;
				case Alignment.Top:
					result = new Vector3(gridShape.center.x, gridShape.yMax, 0);
					break;
				// Any other alignment returns Vector3.zero.
				default:
					break;
			}
			return result;
		}

		///<summary>
		///	Checks if 2 objects are overlapping
		/// </summary>
		public static bool IsOverlapping(IntVector position, int size, IntVector otherPosition, int otherSize)
		{
			var square = new Rect(position.X, position.Y, size, size);
			var otherSquare = new Rect(otherPosition.X, otherPosition.Y, otherSize, otherSize);
			// Rect.Overlaps uses strict comparisons, so footprints that only share an edge do not
			// overlap. For example, (0,0) size 2 and (2,0) size 1 do not.
			return square.Overlaps(otherSquare);
		}

		///<summary>
		/// Helper method for converting from degrees to a direction vector
		/// </summary>
		private static Vector2 AngleToVector(float degrees, float magnitude)
		{
			var ang = Mathf.Deg2Rad * degrees;
			var angle = new Vector2(Mathf.Cos(ang), Mathf.Sin(ang));
			// Cos/sin is already unit length, so the result's length equals magnitude.
			return angle.normalized * magnitude;
		}

		///<summary>
		/// Helper method for converting from a direction vector to degrees
		/// </summary>
		private static float VectorToAngle(Vector2 vector)
		{
			// Atan2 returns -180 to 180 degrees.
			var rad = Mathf.Atan2(vector.y, vector.x);
			return rad * Mathf.Rad2Deg;
		}

		///<summary>
		/// In the grid, we measure world space vector angles and scales w.r.t. 2 axis: x and y.
		/// But positions in the grid need only integer values, when they are very likely to have float values in the isometric perspective.
		/// The following method helps to map from the first to the second using the Law of Sines, which is better
		/// explained here: https://www.mathsisfun.com/algebra/trig-solving-ssa-triangles.html
		/// </summary>
		private static float GetSideLength(float resultLength, float enclosingAngle, float oppositeAngle)
		{
			// A zero sine of enclosingAngle would divide by zero. At -111 degrees it is nonzero.
			return resultLength * Mathf.Sin(Mathf.Deg2Rad * oppositeAngle) / Mathf.Sin(Mathf.Deg2Rad * enclosingAngle);
		}
	}
}
