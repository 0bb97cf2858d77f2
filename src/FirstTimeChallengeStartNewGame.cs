using UnityEngine;
using System;

public class FirstTimeChallengeStartNewGame : MonoBehaviour
{

  Action completionHandler;

  public static void Show (Action handler)
  {
    var prefab = Resources.Load<GameObject> ("Prefabs/FTUE-ChallengesStartNewGame");
    var go = Instantiate (prefab);
    var control = go.GetComponent<FirstTimeChallengeStartNewGame> ();
    control.completionHandler = handler;
  }

  /// <summary>
  /// Calls the handler but leaves the object alive.
  /// </summary>
  public void Dismiss()
  {
    completionHandler ();
  }
}
