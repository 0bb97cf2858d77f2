/*
 * Intro dialog for the golden hand button. Show loads and instantiates the prefab, then hands it
 * the button and an optional completion callback. The first two taps on the hand are passed on to
 * the button, and the second tap also starts the dismiss animation.
 */
using System;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameExtensions;
using Cribbage;

public class GoldenHandIntroDialog : PresentableCanvas
{
  Animator animator;
  GoldenHandButton goldenHandButton;
  Action completionHandler;
  int tapCount;
  
  public static void Show(GoldenHandButton goldenHandButton, Action handler = null)
  {
    var prefab = Resources.Load<GameObject>("Prefabs/FTUE-GoldenHandIntroDialog");
    var go = GameObject.Instantiate(prefab);
    var script = go.GetComponent<GoldenHandIntroDialog>();
    
    script.goldenHandButton = goldenHandButton;
    script.completionHandler = handler;
  }

  protected override void Awake()
  {
    base.Awake();

    animator = GetComponent<Animator>();
  }
  
  void Start()
  {
  }

  public override void Dismiss()
  {
    // The handler runs before the base dismiss and is null when Show was given none.
    if (completionHandler != null)
    {
      completionHandler();
    }

    base.Dismiss();
  }
  
  public void GoldenHandTapped()
  {
    // Taps after the second are ignored, so the button receives at most two clicks.
    if (tapCount >= 2) return;

    tapCount++;

    if (tapCount == 2)
    {
      animator.SetTrigger("Trig-Dismiss");
    }

    goldenHandButton.HandleClick();
  }
}
