using UnityEngine;
using System.Collections.Generic;

public static class ListExtensions
{
  /// <summary>
  /// Last element, or default(T) when the list is empty.
  /// </summary>
  public static T LastItem<T>(this List<T> list)
  {
    if (list.Count > 0)
    {
      return list[list.Count - 1];
    }
    return default(T);
  }
}
