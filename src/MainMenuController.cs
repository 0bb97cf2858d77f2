/*
 * Builds the main menu's horizontal strip of cards, with one card per game mode and an optional
 * special-offer card placed first, and sizes the scroll content to fit them. After building the
 * strip, Start may show the challenges dialog and then at most one popup. The static
 * SafeLoadNewGameWithGameType entry points reach the live instance through a static field. They
 * send a new game either straight to its configuration screen or, when a saved game is in
 * progress, through a confirmation dialog.
 */
using Cribbage;
using GameExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static entry points call through it, so they need
    /// a live menu.
    /// </summary>
    static MainMenuController sharedController;

    public float cardPadding = 50f;

    public RectTransform cardContainer;
    public ScrollRect scrollRect;
    public RectTransform mainMenuCardPrefab;
    public Transform gameInProgressDialogPrefab;
    public float challengesDelay = 1f;
    public HUD hud;

    /// <summary>
    /// Static, so it survives leaving and reopening the menu; it keeps the review prompt off the
    /// first display.
    /// </summary>
    static bool hasBeenDisplayed;
    RectTransform specialOfferCard;
    List<RectTransform> cards = new List<RectTransform>();

    void Awake()
    {
        sharedController = this;
    }

    void OnDestroy()
    {
        sharedController = null;
        NotificationManager.RemoveObserver(this);
    }

    IEnumerator Start()
    {
        bool displayed = false;

        // Menu structure needs to be loaded BEFORE we can show anything
        LoadMainMenu();

        // Don't show popups until after the animation completes
        if (ChallengesDialog.ShouldShow)
        {
            // Set by the challenges callback; the loop below polls it each frame, so the popups
            // wait until the challenges dialog is done.
            bool done = false;

            yield return new WaitForSeconds(challengesDelay);
            hud.ShowChallenges(() =>
            {
                done = true;
            });

            while (!done)
            {
                yield return null;
            }
        }

        // Short-circuit evaluation stops at the first call that returns true, so at most one of
        // these popups appears per visit, in this order.
        displayed = displayed || TimedSpecialOfferDialog.ShowPopup("MainMenu");
        displayed = displayed || MainMenuUnlockedDialog.Show("locked.muggins");
        displayed = displayed || MainMenuUnlockedDialog.Show("locked.shotgun");
        displayed = displayed || FreeStoreCanvas.ShowPopup();

        if (hasBeenDisplayed)
        {
            displayed = displayed || ReviewManager.ShowReview();
        }

        // Registered only after the popup sequence, so an offer that expires earlier is not
        // handled by this observer.
        RegisterForNotifications();
        hasBeenDisplayed = true;
    }

    void RegisterForNotifications()
    {
        NotificationManager.AddObserver("SpecialOfferExpired", (n) =>
        {
            RemoveSpecialOffer();
            UpdateLayout();
        });
    }

    void LoadMainMenu()
    {
        LoadSpecialOffer();

        GameMode[] gameModes = {
			GameMode.Classic,
			GameMode.Muggins,
			GameMode.Shotgun,
		};

        // Mode cards are appended in this fixed order; a special-offer card that arrives later is
        // moved in front of them.
        foreach (var gameMode in gameModes)
        {
            LoadGameMode(gameMode);
        }

        // The offer card may arrive later through its callback, which therefore widens the
        // container by its own width instead of relying on this pass.
        UpdateLayout();
        scrollRect.CenterOnHorizontalPosition(0f);
    }

    void LoadSpecialOffer()
    {
        if (PlayFabManager.IsLoggedIn)
        {
            // Returns if an offer card already exists, so repeated login notifications do not add
            // a second one.
            if (specialOfferCard != null)
            {
                return;
            }

            SpecialOfferManager.GetMainMenuCard((offerId, card) =>
            {
                // The callback may run after this menu is destroyed; Unity's overloaded null
                // comparison catches that case.
                if (this == null)
                {
                    return;
                }

                if (card == null)
                {
                    return;
                }

                if (cardContainer == null)
                {
                    return;
                }

                RectTransform cardTransform = card.transform as RectTransform;
                if (cardTransform == null)
                {
                    Debug.LogException(new NullReferenceException("card.transform is not a RectTransform in " + offerId));
                    return;
                }

                cardTransform.SetParent(cardContainer, false);
                cardTransform.SetAsFirstSibling();
                cardContainer.sizeDelta = new Vector2(
                    cardContainer.sizeDelta.x + cardTransform.rect.width,
                    cardContainer.sizeDelta.y
                );

                cards.Add(cardTransform);
                specialOfferCard = cardTransform;

                // The scroll reset to the left edge is passed to RunAfterDelay with zero delay
                // instead of being applied immediately.
                AppController.RunAfterDelay(0, () =>
                {
                    scrollRect.horizontalNormalizedPosition = 0f;
                });
            });
        }
        else
        {
            // Without a login, the offer is requested again when the playfabLogin notification
            // arrives.
            NotificationManager.AddObserver("playfabLogin", (note) =>
            {
                LoadSpecialOffer();
            });
        }
    }

    void RemoveSpecialOffer()
    {
        // Later calls do nothing, because the field is cleared after the card is removed and
        // destroyed.
        if (specialOfferCard != null)
        {
            cards.Remove(specialOfferCard);
            DestroyObject(specialOfferCard.gameObject);
            specialOfferCard = null;
        }
    }

    void LoadGameMode(GameMode gameMode)
    {
        RectTransform mainMenuCard = Instantiate(mainMenuCardPrefab);
        MainMenuCard menuCardController = mainMenuCard.GetComponent<MainMenuCard>();
        // Assigned right after instantiation, before the card's Start runs LoadCard and reads it.
        menuCardController.gameMode = gameMode;

        mainMenuCard.SetParent(cardContainer, false);
        cards.Add(mainMenuCard);
    }

    void UpdateLayout()
    {
        // The width is the padding on both sides plus every card's width; for example, padding 50
        // and three cards 400 wide give 1300.
        float totalWidth = 2 * cardPadding;

        for (int i = 0; i < cards.Count; i++)
        {
            totalWidth += cards[i].rect.width;
        }

        cardContainer.sizeDelta = new Vector2(totalWidth, cardContainer.sizeDelta.y);
    }

    public void ResumeGame()
    {
        GameBoard board = AppManager.SavedGame;

        AnalyticsManager.Log_Nav_MainMenuResume(board);

        LoadGame(board);
    }

    void ShowConfiguration(GameConfiguration config)
    {
        AppController.ShowConfiguration(config);
    }

    public void StartAutoCountGame()
    {
        SafeLoadNewGameWithGameType(GameMode.Classic);
    }

    public void StartMugginsGame()
    {
        SafeLoadNewGameWithGameType(GameMode.Muggins);
    }

    public void StartShotgunGame()
    {
        SafeLoadNewGameWithGameType(GameMode.Shotgun);
    }

    void ShowGameInProgressDialog(GameConfiguration configuration, Action<bool, GameConfiguration> handler)
    {
        Transform dialog = Instantiate(gameInProgressDialogPrefab);
        dialog.SetParent(this.transform, false);
        var dialogController = dialog.GetComponent<GameInProgressDialog>();

        // Only the cancel path re-enables the menu buttons. On Start, the configuration screen
        // opens and the handler receives true with the configuration; otherwise it receives false
        // and null.
        dialogController.DialogFinished += () =>
        {
            if (dialogController.result == GameInProgressDialog.Result.Start)
            {
                ShowConfiguration(configuration);
                if (handler != null)
                {
                    handler(true, configuration);
                }
            }
            else
            {
                EnableButtons();
                if (handler != null)
                {
                    handler(false, null);
                }
            }
        };
    }

    void DisableButtons()
    {

        var buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.interactable = false;
        }
    }

    void EnableButtons()
    {
        var buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.interactable = true;
        }
    }
    public static void SafeLoadNewGameWithGameType(GameMode gameMode)
    {
        SafeLoadNewGameWithGameType(gameMode, null);
    }

    public static void SafeLoadNewGameWithGameType(GameMode gameMode, Action<bool, GameConfiguration> handler)
    {
        sharedController._SafeLoadNewGameWithGameType(gameMode, handler);
    }

    public void _SafeLoadNewGameWithGameType(GameMode gameMode, Action<bool, GameConfiguration> handler)
    {
        // The buttons stay disabled until the in-progress dialog is cancelled; the direct path
        // does not re-enable them here.
        DisableButtons();

        GameConfiguration configuration = GameConfiguration.DefaultForGameType(gameMode);

        // With a saved game in progress, the handler is called later from the dialog instead of
        // here.
        if (AppManager.InProgressSavedGame)
        {
            ShowGameInProgressDialog(configuration, handler);
            return;
        }

        ShowConfiguration(configuration);
        if (handler != null)
        {
            handler(true, configuration);
        }
    }

    void LoadGame(GameBoard board)
    {
        AppController.StartGame(board);
    }
}
