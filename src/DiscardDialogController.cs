using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using CardLibrary;

/// <summary>
/// Panel holding the cards sent to the crib, one slot per drop location.
/// </summary>
public class DiscardDialogController : DialogController
{
  public UnityEngine.UI.Text titleLabel;
  public Button confirmButton;

  public DropLocation[] dropLocations;
  public Image[] cancelButtons;
  public RectTransform fader;

  CardController[] cards;

  [HideInInspector]
  public event Action<CardController> CardRemoved;

  public float cardScale = 0.5f;

  public void SetPlayer (int player)
  {
    if (player == Cribbage.PlayerIndex.User)
    {
      titleLabel.text = "Select two cards to\nsend to your crib";
    }
    else
    {
      titleLabel.text = "Select two cards to\nsend to their crib";
    }
  }

  protected override void Awake ()
  {
    fader.gameObject.SetActive (false);

    base.Awake ();
  }

  protected override void Start ()
  {
    base.Start ();

    confirmButton.gameObject.SetActive (false);

    // Slot array is sized from the drop locations; the confirm button stays hidden until two cards
    // are placed.
    cards = new CardController[dropLocations.Length];
  }


  /// <summary>
  /// Expects every slot filled; it dereferences each card.
  /// </summary>
  public void ConfirmDiscard ()
  {
    foreach (var card in cards)
    {
      card.isButtonActive = false;
      card.transform.SetParent (transform.parent, false);
    }
  }

  int FirstEmptyCardSlot ()
  {
    for (int i = 0; i < cards.Length; i++)
    {
      if (cards [i] == null)
      {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// When all slots are full, the oldest pick is handed back through CardRemoved, the second card
  /// moves into slot 0 and the new one goes into slot 1.
  /// </summary>
  public void Add (CardController cc)
  {
    int slotId = FirstEmptyCardSlot ();

    if (slotId == -1)
    {
      CardRemoved (cards [0]);
      cards [0] = cards [1];
      cards [1] = null;
      cards [0].transform.position = dropLocations [0].transform.position;
      slotId = 1;
    }

    AddInSlot (cc, slotId);
  }

  public void AddInSlot (CardController cc, int slotId, float duration = 0)
  {
    cc.HilightOnHover = false;
    var origScale = cc.transform.localScale;
    // Reparenting keeps world position, and the local scale is restored before SetScale applies
    // the card scale.
    cc.transform.SetParent (dropLocations [slotId].transform, true);
    cc.transform.localScale = origScale;
    cc.SetScale (cardScale);
    cc.AnimateToPosition (Vector3.zero, 0.2f);
    cards [slotId] = cc;

    CardListUpdated ();
  }

  void CardListUpdated ()
  {
    // Confirm shows only at exactly two cards.
    confirmButton.gameObject.SetActive (Count == 2);
    foreach (var card in cards)
    {
      if (card != null)
      {
        card.isButtonActive = true;
      }
    }
  }

  public void Remove (CardController cardController)
  {
    cardController.isButtonActive = false;
    for (int i = 0; i < cards.Length; i++)
    {
      var item = cards [i];
      if (cardController == item)
      {
        cards [i] = null;
        var origScale = item.transform.localScale;
        item.transform.SetParent (transform.parent, true);
        item.transform.localScale = origScale;
        break;
      }
    }

    CardListUpdated ();
  }

  public bool Contains (CardController cardController)
  {
    foreach (var item in cards)
    {
      if (item != null && item.Equals (cardController))
      {
        return true;
      }
    }
    return false;
  }


  public int Count
  {
    get
    {
      int cnt = 0;
      foreach (var item in cards)
      {
        if (item != null)
        {
          ++cnt;
        }
      }
      return cnt;
    }
  }

  public CardController[] CardControllers
  {
    get
    {
      return cards;
    }
  }

  public void Rearrange ()
  {
    for (int i = 0; i < cards.Length; i++)
    {
      var item = cards [i];
      if (item != null)
      {
        item.transform.SetParent (dropLocations [i].transform, false);
        item.transform.localPosition = Vector3.zero;
        item.SetScale (cardScale);
      }
    }
  }

  /// <summary>
  /// Expects no empty slots; a null entry would throw.
  /// </summary>
  public PlayingCard[] Cards
  {
    get
    {
      List<PlayingCard> cs = new List<PlayingCard> ();
      foreach (var item in cards)
      {
        cs.Add (item.Card);
      }
      return cs.ToArray ();
    }
  }

  public void ShowFader ()
  {
    fader.gameObject.SetActive (true);
  }

  public void ShowReference ()
  {
    animator.SetTrigger ("Trig-FlipToCheatSheet");
    fader.gameObject.SetActive (false);
  }

  // Called from buttons
  public void ClearSlot1 ()
  {
    if (cards [0] != null)
    {
      CardRemoved (cards [0]);
    }
  }

  public void ClearSlot2 ()
  {
    if (cards [1] != null)
    {
      CardRemoved (cards [1]);
    }
  }


  public void ShowHilightForSlot (int slotId)
  {
    dropLocations [slotId].ShowHilight (true);
  }

  public void HideHilightForSlot (int slotId)
  {
    dropLocations [slotId].ShowHilight (false);
  }

  public void ClearHilightsForSlots ()
  {
    for (int i = 0; i < dropLocations.Length; i++)
    {
      dropLocations [i].ShowHilight (false);
    }
  }
}
