using UnityEngine;
using System;

public class FirstTimeChallengeStart : MonoBehaviour
{

  Action completionHandler;

  public static void Show (Action handler)
  {
    var prefab = Resources.Load<GameObject> ("Prefabs/FTUE-ChallengeStart");
    var go = Instantiate (prefab);
    var control = go.GetComponent<FirstTimeChallengeStart> ();
    control.completionHandler = handler;
  }

  /// <summary>
  /// Runs the handler without destroying this object.
  /// </summary>
  public void Dismiss()
  {
    completionHandler ();
  }
}
