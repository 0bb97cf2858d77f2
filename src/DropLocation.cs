using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Drop target for a card, with a highlight that starts hidden.
/// </summary>
public class DropLocation : MonoBehaviour
{
  public Image hilightImage;

  public Action<CardController> DropAccepted;

  void Awake ()
  {
    hilightImage.gameObject.SetActive (false);
  }

  public void ShowHilight (bool show)
  {
    hilightImage.gameObject.SetActive (show);
  }

}
