using UnityEngine;
using UnityEngine.UI;

public static class ButtonExtensions
{
  /// <summary>
  /// Logs any exception from setting interactable instead of passing it on.
  /// </summary>
  public static void TrySetInteractable (this Button btn, bool value)
  {
    try
    {
      btn.interactable = value;
    }
    catch (System.Exception ex)
    {
      Debug.LogException (ex);
    }
  }
}
