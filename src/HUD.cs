/*
 * Controls the heads-up display. It opens the sidebar menu, logging the game menu or the main menu
 * to analytics, and toggles optional elements. It also runs the challenges dialog in a coroutine
 * that hides the tap-to-continue label until the dialog completes.
 */
using UnityEngine;
using System.Collections;
using Cribbage;
using RSG;
using GameExtensions;
using System;

public class HUD : MonoBehaviour
{
  public Transform menuButton;
  public GoldenHandButton goldenHandButton;
  public Transform sidebarPrefab;
  public Transform challengeIndicator;
  public RectTransform tapToContinueLabel;
  
  /// <summary>
  /// Set only when the sidebar is created and not reset in this class, so Escape opens the menu at
  /// most once per HUD instance.
  /// </summary>
  bool menuDisplayed;
  
  void Start()
  {
  }
  
  public void ShowMenu()
  {
    if (AppController.State == AppController.ApplicationState.GameInProgress)
    {
      var gameBoard = AppController.ActiveGame();
      AnalyticsManager.Log_Nav_GameMenu(gameBoard);
    }
    else
    {
      AnalyticsManager.Log_Nav_MainMenu();
    }

    var sidebarTransform = GameObject.Instantiate(sidebarPrefab) as RectTransform;
    
    // Passing false keeps the prefab's local layout values instead of preserving its world
    // position.
    sidebarTransform.SetParent(this.transform, false);
    menuDisplayed = true;
  }
  
  public void ShowFreeStore()
  {
    FreeStoreCanvas.Show(null);
  }
  
  void Update()
  {
    if (AppController.State == AppController.ApplicationState.GameInProgress)
    {
      if (Input.GetKeyDown(KeyCode.Escape) && menuDisplayed == false)
      {
        ShowMenu();
      }
    }
  }
  
  public void ShowGoldenHand(bool show)
  {
    // Each Show method returns early when its reference is unassigned, so a HUD without that
    // element still works.
    if (goldenHandButton == null)
      return;
    
    goldenHandButton.gameObject.SetActive(show);
  }

  public void ShowMenuButton(bool show)
  {
    if (menuButton == null)
      return;

    menuButton.gameObject.SetActive(show);
  }
  
  public void ShowChallengeIndicator(bool show)
  {
    if (challengeIndicator == null)
      return;
    
    challengeIndicator.gameObject.SetActive(show);
  }

  public void ToggleSound()
  {
    AppController.ToggleSound();
  }

  public void ShowChallenges()
  {
    ShowChallenges(null);
  }

  public void ShowChallenges(Action completionHandler)
  {
    StartCoroutine(ShowChallengesCoroutine(completionHandler));
  }

  /// <summary>
  /// Polls once per frame until the dialog's callback sets done, then restores the label and calls
  /// the optional handler.
  /// </summary>
  IEnumerator ShowChallengesCoroutine(Action completionHandler)
  {
    tapToContinueLabel.gameObject.SetActive(false);

    var done = false;

    ChallengesDialog.Show(ChallengesDialog.Source.MainMenu, () =>
    {
      done = true;
    });

    while (!done)
    {
      yield return null;
    }

    tapToContinueLabel.gameObject.SetActive(true);

    if (completionHandler != null)
    {
      completionHandler();
    }
  }

  void OnDestroy()
  {
    // Unregisters this HUD from NotificationManager when it is destroyed.
    NotificationManager.RemoveObserver(this);
  }
}
