using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameExtensions
{
	public static class CollectionAndScrollExtensions
	{
		public static void Each<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
			{
				action(item);
			}
		}

		/// <summary>
		/// Scrolls horizontally to the normalized position, 0 the left end and 1 the right end.
		/// </summary>
		public static void CenterOnHorizontalPosition(this ScrollRect scrollRect, float position)
		{
			scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(position);
		}
	}
}
