/*
 * Shows a Go notification through animator triggers and passes two animation events on to optional
 * subscribers.
 */
using UnityEngine;
using System;

public class GoNotification : MonoBehaviour
{
  public Action<GoNotification> WaitingForDismiss;
  public Action<GoNotification> Dismissed;
  
  string[] displayTriggers = { "Trig-PlayerGo", "Trig-OpponentGo" };

  public void DisplayForPlayer(int playerId)
  {
    // playerId indexes displayTriggers: 0 plays the player trigger and 1 the opponent trigger; any
    // other value throws IndexOutOfRangeException.
    GetComponent<Animator>().SetTrigger(displayTriggers[playerId]);
  }
  
  public void Dismiss()
  {
    GetComponent<Animator>().SetTrigger("Trig-DismissNotification");
  }
  
  public void NotificationWaitingForDismiss()
  {
    if (WaitingForDismiss != null)
      WaitingForDismiss(this);
  }
  
  public void NotificationDismissed()
  {
    if (Dismissed != null)
      Dismissed(this);
  }
}
