using UnityEngine;
using System;


[RequireComponent (typeof(Canvas))]
public class FTUECanvas : MonoBehaviour
{
  public Action Finished;

  void Awake ()
  {
    // Renders the canvas with the main camera.
    GetComponent<Canvas> ().worldCamera = Camera.main;
  }

  void OnDestroy()
  {
    // Finished must be set before this object is destroyed.
    Finished ();
  }
}
