using UnityEngine;

namespace GeometryExtensions
{
	public static class RectExtensions
	{
		/// <summary>
		/// The part that both rects cover, as the drag code measures overlaps with it; an empty
		/// rect when they do not overlap.
		/// </summary>
		public static Rect Intersection(this Rect r1, Rect r2)
		{
			float xMin = Mathf.Max(r1.xMin, r2.xMin);
			float yMin = Mathf.Max(r1.yMin, r2.yMin);
			float xMax = Mathf.Min(r1.xMax, r2.xMax);
			float yMax = Mathf.Min(r1.yMax, r2.yMax);
			if (xMax <= xMin || yMax <= yMin)
			{
				return new Rect(xMin, yMin, 0, 0);
			}
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		public static float Area(this Rect r)
		{
			return r.width * r.height;
		}

		/// <summary>
		/// The rect of rectTransform in other's local coordinates.
		/// </summary>
		public static Rect RectInLocalRectangle(this RectTransform rectTransform, RectTransform other)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			Vector3 min = other.InverseTransformPoint(corners[0]);
			Vector3 max = min;
			for (int i = 1; i < 4; i++)
			{
				Vector3 p = other.InverseTransformPoint(corners[i]);
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0);
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0);
			}
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}
