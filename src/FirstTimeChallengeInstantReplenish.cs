using UnityEngine;
using System;

public class FirstTimeChallengeInstantReplenish : MonoBehaviour
{

  Action completionHandler;

  public static void Show (Action handler)
  {
    var prefab = Resources.Load<GameObject> ("Prefabs/FTUE-ChallengeInstantReplenish");
    var go = Instantiate (prefab);
    var control = go.GetComponent<FirstTimeChallengeInstantReplenish> ();
    control.completionHandler = handler;
  }

  /// <summary>
  /// Runs the handler only; the object is not destroyed here.
  /// </summary>
  public void Dismiss()
  {
    completionHandler ();
  }
}
