using System.Collections.Generic;
using UnityEngine;

namespace QuickCoord
{
	/// <summary>
	/// Path helpers over (Coord, bool) pairs and plain Coord arrays.
	/// </summary>
	public static class CoordPathSmoother
	{
		/// <summary>
		/// Inserts evenly spaced points on every segment longer than minSegmentSize. Points must
		/// not be empty, and minSegmentSize should be above 0.
		/// </summary>
		public static List<(Coord, bool)> Pointify(List<(Coord, bool)> points, float minSegmentSize)
		{
			var newPoints = new List<(Coord, bool)>();
			for (var pointIndex = 0; pointIndex < points.Count - 1; pointIndex++)
			{
				newPoints.Add(points[pointIndex]);

				var delta = points[pointIndex + 1].Item1 - points[pointIndex].Item1;
				var distance = delta.Magnitude();
				if (distance > minSegmentSize)
				{
					// A 2.5-unit segment with size 1 gives count 3, adding points at 1/3 and 2/3
					// of the way.
					var count = Mathf.CeilToInt(distance / minSegmentSize);
					for (int i = 1, i_max = count; i < i_max; i++)
					{
						newPoints.Add((points[pointIndex].Item1 + delta * (float)i / (float)count,
							points[pointIndex].Item2 && points[pointIndex + 1].Item2));
					}
				}
			}

			// The loop adds only each segment's start, so the final point is appended here.
			newPoints.Add(points[points.Count - 1]);

			return newPoints;
		}

		/// <summary>
		/// Moves each inner point toward the average of nearby points by strength; both ends stay
		/// fixed and a new array is returned.
		/// </summary>
		public static Coord[] Smooth(Coord[] points, float strength)
		{
			if (points.Length == 0)
				return new Coord[0];
			if (points.Length == 1)
				return new[] {points[0]};
			// Paths of two or fewer points have no inner point, so they are returned as copies.
			if (points.Length == 2)
				return new[] {points[0], points[1]};

			var newPoints = new Coord[points.Length];
			newPoints[0] = points[0];
			for (int i = 1, i_max = points.Length - 1; i < i_max; i++)
			{
				int neighbours = 0;
				Coord average = default;
				// Window is i-2 through i+2, skipping i: four neighbours inside the path, fewer
				// near the ends.
				for (int j = Mathf.Max(0, i - 2), j_max = Mathf.Min(points.Length, i + 3); j < j_max; j++)
				{
					if (j == i)
						continue;

					average += points[j];
					neighbours++;
				}

				var delta = average / (float)neighbours - points[i];
				// Weighting by neighbours/4 lowers the pull where the window has fewer points;
				// with strength 1 and four neighbours the point moves all the way.
				newPoints[i] = points[i] + delta * (strength * neighbours / 4f);
			}

			newPoints[points.Length - 1] = points[points.Length - 1];

			return newPoints;
		}
	}
}
