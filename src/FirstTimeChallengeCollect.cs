using UnityEngine;
using System;

public class FirstTimeChallengeCollect : MonoBehaviour
{

  Action completionHandler;

  /// <summary>
  /// Loads the FTUE prefab and stores the handler, which must not be null.
  /// </summary>
  public static void Show (Action handler)
  {
    var prefab = Resources.Load<GameObject> ("Prefabs/FTUE-ChallengeCollect");
    var go = Instantiate (prefab);
    var control = go.GetComponent<FirstTimeChallengeCollect> ();
    control.completionHandler = handler;
  }

  void Start ()
  {
    // Closes itself when a challenge is collected.
    NotificationManager.AddObserver ("ChallengeCollected", (notification) =>
    {
      Dismiss ();
    });
  }

  void OnDestroy ()
  {
    NotificationManager.RemoveObserver (this);
  }

  public void Dismiss ()
  {
    // Handler runs before the object is destroyed.
    completionHandler ();
    Destroy (gameObject);
  }
}
