using System;
using UnityEngine;
using UnityEngine.UI;

public class FTUEDiscardHelpDialog : PresentableCanvas
{
  public static bool displayed = false;

  Action completionHandler;
  public static void Show (Action completionHandler)
  {
    var prefab = Resources.Load<GameObject> ("Prefabs/FTUEDiscardHelpDialog");
    var go = Instantiate (prefab);
    var control = go.GetComponent<FTUEDiscardHelpDialog> ();
    control.completionHandler = completionHandler;
  }

  /// <summary>
  /// Marks the help as seen, then runs the optional handler.
  /// </summary>
  public override void Dismiss ()
  {
    base.Dismiss ();
    displayed = true;
    if (completionHandler != null)
      completionHandler();
  }

}
