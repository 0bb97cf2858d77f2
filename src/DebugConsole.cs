/*
 * Debug console canvas whose public parameterless actions each forward to a game manager or
 * dialog. They change player progress, reset stored flags, show dialogs, stores and ads, grant
 * offers, or post fake game events. The event actions pick a game mode, points and target, then
 * call private builders. Each builder makes a board from a new GameConfiguration, moves it to the
 * matching GameStage, attaches a scored move with an optional ExplanationMove, and posts it
 * through GameNotificationMove. Several actions set a PlayerPrefs flag before a call and delete it
 * in that call's completion callback, and Board_Override writes per-mode PlayerPrefs keys.
 */
using Cribbage;
using System.Collections;
using UnityEngine;

public class DebugConsole : PresentableCanvas
{
    public static void Show()
    {
        // Loads the prefab from the Resources folder and instantiates it; each call creates a new
        // instance.
        var prefab = Resources.Load<GameObject>("Prefabs/DebugConsole");
        Object.Instantiate(prefab);
    }

    public void IncrementXP()
    {
        // The XP actions change experience in steps of 25 either way, while the level actions move
        // one level at a time.
        LevelManager.AddExperience(25);
    }

    public void DecrementXP()
    {
        LevelManager.RemoveExperience(25);
    }

    public void IncrementLevel()
    {
        LevelManager.IncrementLevel();
    }

    public void DecrementLevel()
    {
        LevelManager.DecrementLevel();
    }

    public void ClearChallenges()
    {
        ChallengeManager.Reset();
    }

    public void ShowReviewMe()
    {
        Debug.Log("Showing review");
        // The forceReview flag is set before ShowReview and removed in its callback, so it is
        // stored only while the review request is pending; Dismiss runs right away without waiting
        // for that callback.
        PlayerPrefs.SetInt("forceReview", 1);
        ReviewManager.ShowReview((bool didShow) =>
        {
            PlayerPrefs.DeleteKey("forceReview");
        });
        Dismiss();
    }

    public void ShowInterstitial()
    {
        Debug.Log("Showing");
        // Logs once before the request and again from the completion callback.
        AdManager.ShowInterstitialAd(()=>
        {
            Debug.Log("Shown");
        });
    }

    public void SetupXPBonusOffer() 
    {
        XPBonusTimedOfferDialog.SetupForTest();
    }

    public void ResetXPBonusOffer() 
    {
        XPBonusTimedOfferDialog.Reset();
    }

    public void ShowXPBonusOffer() 
    {
        // Same flag pattern as ShowReviewMe: ShowXPBonusOffer is stored as 1 while the offer runs
        // and is deleted in the callback whatever success reports.
        PlayerPrefs.SetInt("ShowXPBonusOffer", 1);
        RewardedVideoAds.ShowExperienceBonusTimedOffer((bool success)=>
        {
            PlayerPrefs.DeleteKey("ShowXPBonusOffer");
            Debug.Log("Done");
        });
    }

    public void General_ResetLeagueProgress()
    {
        LeagueManager.Reset();
    }

    public void General_ShowChallengeFTUE() 
    {
        // Opens the challenges first-time flow with MainMenu as the source and null as the second
        // argument, then closes the console.
        ChallengesDialog.ShowFTUE(ChallengesDialog.Source.MainMenu, null);
        Dismiss();
    }

    /// <summary>
    /// Outcome to fake in SendEventGameOver; each value maps to a fixed pair of final scores.
    /// </summary>
    enum GameResult
    {
        Win,
        WinSkunk,
        WinDoubleSkunk,
        Lose,
    }

    /// <summary>
    /// Posts a game-over notification for a board whose scores are forced to the chosen result. The
    /// saved game is read first and, when one existed, saved again after the post, so the stored
    /// game is the one held before the fake event.
    /// </summary>
    void SendEventGameOver(GameMode gameMode, GameResult result)
    {
        var savedGame = AppManager.SavedGame;

        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);

        switch (result)
        {
            case GameResult.Lose:
                // 121 is the winning total in every case below.
                board.CurrentScores[PlayerIndex.User] = 100;
                board.CurrentScores[PlayerIndex.App] = 121;
                break;
            case GameResult.Win:
                board.CurrentScores[PlayerIndex.User] = 121;
                board.CurrentScores[PlayerIndex.App] = 100;
                break;
            // The skunk wins differ from a plain win only in the app's score: 100 for a win, 89
            // for a skunk and 59 for a double skunk.
            case GameResult.WinSkunk:
                board.CurrentScores[PlayerIndex.User] = 121;
                board.CurrentScores[PlayerIndex.App] = 89;
                break;
            case GameResult.WinDoubleSkunk:
                board.CurrentScores[PlayerIndex.User] = 121;
                board.CurrentScores[PlayerIndex.App] = 59;
                break;
        }

        // The stage is set to GameOver before EndGame, and both happen before the notification is
        // posted.
        board.UpdateStage(GameStage.GameOver);
        board.EndGame();

        GameNotificationMove.PostNotification(this, board);

        if (savedGame != null)
        {
            AppManager.SaveGame(savedGame);
        }
    }

    /// <summary>
    /// Fakes the user scoring points during play; this move carries points but no explanation,
    /// unlike the pair, triple, straight, 15 and 31 builders.
    /// </summary>
    void SendEventPlayPoints(GameMode gameMode, int points)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);
        board.UpdateStage(GameStage.PlayCards);

        var move = new CardMove();
        move.Player = PlayerIndex.User;
        move.Points = points;

        GameNotificationMove.PostNotification(this, board, move);
    }

    /// <summary>
    /// Fakes player 0 counting the given points in the hand stage, or in the crib stage when hand
    /// is false.
    /// </summary>
    void SendEventCountPoints(GameMode gameMode, int points, bool hand)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);

        if (hand)
        {
            board.UpdateStage(GameStage.CountCards);
        }
        else
        {
            board.UpdateStage(GameStage.CountCrib);
        }

        var move = new CountMove();
        // isCrib is the inverse of hand, matching the stage chosen above: hand true gives
        // CountCards with isCrib false.
        move.isCrib = !hand;
        move.Player = PlayerIndex.User;
        move.Points = points;

        GameNotificationMove.PostNotification(this, board, move);
    }

    /// <summary>
    /// Always builds a Muggins board; player is a plain int, and the Mug wrappers pass
    /// PlayerIndex.User while the Mugged wrappers pass PlayerIndex.App.
    /// </summary>
    void SendEventMugMove(int player, int points, bool hand)
    {
        var config = new GameConfiguration(GameMode.Muggins);
        GameBoard board = GameBoard.BoardWithConfiguration(config);
        // hand true selects MugHand and false selects MugCrib, matching isCrib below.
        board.UpdateStage(hand ? GameStage.MugHand : GameStage.MugCrib);

        var move = new MugMove();
        move.isCrib = !hand;
        move.Player = player;
        move.Points = points;

        GameNotificationMove.PostNotification(this, board, move);
    }

    void SendEventGoMove(GameMode gameMode)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);
        board.UpdateStage(GameStage.PlayCards);

        // The go is posted for the app player, with no points set on the move.
        var move = new GoMove();
        move.Player = PlayerIndex.App;

        GameNotificationMove.PostNotification(this, board, move);
    }

    /// <summary>
    /// Where a scored combination is counted: during play, or in the hand count or the crib count.
    /// </summary>
    enum Target
    {
        Hand,
        Play,
        Crib,
    }

    /// <summary>
    /// Target picks both the stage and the move type: Play gives a CardMove in PlayCards, while
    /// Hand and Crib give a CountMove in CountCards or CountCrib with isCrib set to match. All
    /// three Target values are handled, so move is set before Explanation is used.
    /// </summary>
    void SendEventPairMove(GameMode gameMode, Target target = Target.Play)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);

        ScoredMove move = null;
        if (target == Target.Play)
        {
            board.UpdateStage(GameStage.PlayCards);
            move = new CardMove(){ Points = 2, Player = PlayerIndex.User };
        }
        else if (target == Target.Crib)
        {
            board.UpdateStage(GameStage.CountCrib);
            move = new CountMove(){ Points = 2, Player = PlayerIndex.User, isCrib = true };
        }
        else if ( target == Target.Hand)
        {
            board.UpdateStage(GameStage.CountCards);
            move = new CountMove(){ Points = 2, Player = PlayerIndex.User, isCrib = false };
        }

        // The explanation repeats the move's 2 points and tags them as a pair, so the move total
        // and its breakdown agree.
        var explanation = new ExplanationMove();
        explanation.Points = 2;
        explanation.scoreAction = ScoreAction.Pair;

        move.Explanation.Add(explanation);

        GameNotificationMove.PostNotification(this, board, move);
    }

    /// <summary>
    /// A triple is posted as one CardMove worth 6 with a single Triple explanation, also worth 6.
    /// </summary>
    void SendEventTripleMove(GameMode gameMode)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);
        board.UpdateStage(GameStage.PlayCards);

        var move = new CardMove();
        move.Points = 6;
        move.Player = PlayerIndex.User;

        var explanation = new ExplanationMove();
        explanation.Points = 6;
        explanation.scoreAction = ScoreAction.Triple;

        move.Explanation.Add(explanation);

        GameNotificationMove.PostNotification(this, board, move);

    }

    void SendEventStraightMove(GameMode gameMode)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);
        board.UpdateStage(GameStage.PlayCards);

        var move = new CardMove();
        move.Points = 2;
        move.Player = PlayerIndex.User;

        var explanation = new ExplanationMove();
        explanation.Points = 2;
        // The run length is drawn at random on each call and only changes which SeriesOf action
        // labels the explanation; the points stay 2 for every length.
        int index = Random.Range(3, 7);
        switch (index)
        {
            case 3:
                explanation.scoreAction = ScoreAction.SeriesOf3;
                break;
            case 4:
                explanation.scoreAction = ScoreAction.SeriesOf4;
                break;
            case 5:
                explanation.scoreAction = ScoreAction.SeriesOf5;
                break;
            case 6:
                explanation.scoreAction = ScoreAction.SeriesOf6;
                break;
            case 7:
                explanation.scoreAction = ScoreAction.SeriesOf7;
                break;
        }

        move.Explanation.Add(explanation);

        GameNotificationMove.PostNotification(this, board, move);

    }

    /// <summary>
    /// Same stage and move selection as SendEventPairMove, with a Fifteen explanation worth 2; the
    /// public wrappers for both builders pass only Play or Hand, never Crib.
    /// </summary>
    void SendEvent15Move(GameMode gameMode, Target target = Target.Play)
    {
        ScoredMove move = null;

        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);

        if (target == Target.Play)
        {
            board.UpdateStage(GameStage.PlayCards);
            move = new CardMove(){ Points = 2, Player = PlayerIndex.User };
        }
        else if ( target == Target.Hand)
        {
            board.UpdateStage(GameStage.CountCards);
            move = new CountMove(){ Points = 2, Player = PlayerIndex.User, isCrib = false };
        }
        else if (target == Target.Crib)
        {
            board.UpdateStage(GameStage.CountCrib);
            move = new CountMove(){ Points = 2, Player = PlayerIndex.User, isCrib = true };
        }

        var explanation = new ExplanationMove();
        explanation.Points = 2;
        explanation.scoreAction = ScoreAction.Fifteen;

        move.Explanation.Add(explanation);

        GameNotificationMove.PostNotification(this, board, move);

    }

    /// <summary>
    /// 31 is faked only in the play stage, as a CardMove worth 2 with a matching ThirtyOne
    /// explanation.
    /// </summary>
    void SendEvent31Move(GameMode gameMode)
    {
        var config = new GameConfiguration(gameMode);
        GameBoard board = GameBoard.BoardWithConfiguration(config);
        board.UpdateStage(GameStage.PlayCards);

        var move = new CardMove();
        move.Points = 2;
        move.Player = PlayerIndex.User;

        var explanation = new ExplanationMove();
        explanation.Points = 2;
        explanation.scoreAction = ScoreAction.ThirtyOne;

        move.Explanation.Add(explanation);

        GameNotificationMove.PostNotification(this, board, move);

    }

    /// <summary>
    /// Only Classic has skunk variants among these game-over wrappers; Muggins and Shotgun get a
    /// plain win and a loss.
    /// </summary>
    public void SendEventWinClassic()
    {
        SendEventGameOver(GameMode.Classic, GameResult.Win);
    }

    public void SendEventWinClassicDoubleSkunk()
    {
        SendEventGameOver(GameMode.Classic, GameResult.WinDoubleSkunk);
    }

    public void SendEventWinClassicSkunk()
    {
        SendEventGameOver(GameMode.Classic, GameResult.WinSkunk);
    }

    public void SendEventWinMuggins()
    {
        SendEventGameOver(GameMode.Muggins, GameResult.Win);
    }

    public void SendEventWinShotgun()
    {
        SendEventGameOver(GameMode.Shotgun, GameResult.Win);
    }

    public void SendEventLossClassic()
    {
        SendEventGameOver(GameMode.Classic, GameResult.Lose);
    }

    public void SendEventLossMuggins()
    {
        SendEventGameOver(GameMode.Muggins, GameResult.Lose);
    }

    public void SendEventLossShotgun()
    {
        SendEventGameOver(GameMode.Shotgun, GameResult.Lose);
    }

    /// <summary>
    /// All the points wrappers use 5 points; crib points have Classic and Muggins wrappers only.
    /// </summary>
    public void SendEventPlayPointsClassic()
    {
        SendEventPlayPoints(GameMode.Classic, 5);
    }

    public void SendEventPlayPointsMuggins()
    {
        SendEventPlayPoints(GameMode.Muggins, 5);
    }

    public void SendEventPlayPointsShotgun()
    {
        SendEventPlayPoints(GameMode.Shotgun, 5);
    }

    public void SendEventHandPointsClassic()
    {
        SendEventCountPoints(GameMode.Classic, 5, true);
    }

    public void SendEventHandPointsMuggins()
    {
        SendEventCountPoints(GameMode.Muggins, 5, true);
    }

    public void SendEventHandPointsShotgun()
    {
        SendEventCountPoints(GameMode.Shotgun, 5, true);
    }

    public void SendEventCribPointsClassic()
    {
        SendEventCountPoints(GameMode.Classic, 5, false);
    }

    public void SendEventCribPointsMuggins()
    {
        SendEventCountPoints(GameMode.Muggins, 5, false);
    }

    /// <summary>
    /// Mug wrappers use the user as the player and the Mugged ones the app, each for either hand or
    /// crib.
    /// </summary>
    public void SendEventMugPointsMuggins()
    {
        SendEventMugMove(PlayerIndex.User, 5, true);
    }

    public void SendEventMugCribPointsMuggins()
    {
        SendEventMugMove(PlayerIndex.User, 5, false);
    }

    public void SendEventMuggedPointsMuggins()
    {
        SendEventMugMove(PlayerIndex.App, 5, true);
    }

    public void SendEventMuggedCribPointsMuggins()
    {
        SendEventMugMove(PlayerIndex.App, 5, false);
    }

    public void SendEventGoClassic()
    {
        SendEventGoMove(GameMode.Classic);
    }

    public void SendEventGoMuggins()
    {
        SendEventGoMove(GameMode.Muggins);
    }

    public void SendEventGoShotgun()
    {
        SendEventGoMove(GameMode.Shotgun);
    }

    public void SendEvent15Classic()
    {
        SendEvent15Move(GameMode.Classic);
    }

    public void SendEvent15Muggins()
    {
        SendEvent15Move(GameMode.Muggins);
    }

    public void SendEvent15Shotgun()
    {
        SendEvent15Move(GameMode.Shotgun);
    }

    public void SendEventHand15Classic()
    {
        SendEvent15Move(GameMode.Classic, Target.Hand);
    }

    public void SendEventHand15Muggins()
    {
        SendEvent15Move(GameMode.Muggins, Target.Hand);
    }

    public void SendEventHand15Shotgun()
    {
        SendEvent15Move(GameMode.Shotgun, Target.Hand);
    }

    public void SendEvent31Classic()
    {
        SendEvent31Move(GameMode.Classic);
    }

    public void SendEvent31Muggins()
    {
        SendEvent31Move(GameMode.Muggins);
    }

    public void SendEvent31Shotgun()
    {
        SendEvent31Move(GameMode.Shotgun);
    }

    public void SendEventPairClassic()
    {
        SendEventPairMove(GameMode.Classic);
    }

    public void SendEventPairMuggins()
    {
        SendEventPairMove(GameMode.Muggins);
    }

    public void SendEventPairShotgun()
    {
        SendEventPairMove(GameMode.Shotgun);
    }

    public void SendEventHandPairClassic()
    {
        SendEventPairMove(GameMode.Classic, Target.Hand);
    }

    public void SendEventHandPairMuggins()
    {
        SendEventPairMove(GameMode.Muggins, Target.Hand);
    }

    public void SendEventHandPairShotgun()
    {
        SendEventPairMove(GameMode.Shotgun, Target.Hand);
    }

    public void SendEventTripleClassic()
    {
        SendEventTripleMove(GameMode.Classic);
    }

    public void SendEventTripleMuggins()
    {
        SendEventTripleMove(GameMode.Muggins);
    }

    public void SendEventTripleShotgun()
    {
        SendEventTripleMove(GameMode.Shotgun);
    }

    public void SendEventStraightClassic()
    {
        SendEventStraightMove(GameMode.Classic);
    }

    public void SendEventStraightMuggins()
    {
        SendEventStraightMove(GameMode.Muggins);
    }

    public void SendEventStraightShotgun()
    {
        SendEventStraightMove(GameMode.Shotgun);
    }

    public void Stores_PushRegister()
    {
    }

    public void Stores_SendTestNotification()
    {
        PlayFabManager.SendTestNotification();
    }

    public void Stores_ShowQuickStore()
    {
    }

    public void Stores_ShowQuickStore_200()
    {
        // Passes "Debug" and a 200-coin message, unlike Other_ShowQuickStore, which passes
        // "MainMenu" and null.
        QuickStoreCanvas.Show("Debug", "You need 200 coins");
    }

    public void Stores_ShowGoldenHandStore()
    {
    }

    public void Stores_ShowFreeStore()
    {
        FreeStoreCanvas.Show();
    }

    public void Stores_Collect10Coins()
    {
        // Shows a 10-coin reward through the collection canvas.
        CoinReward reward = new CoinReward(10);
        CollectRewardCanvas.Show(reward);
    }

    public void Stores_ClearPerks()
    {
        // Loops over the array from ToArray rather than over ActivePerks directly while
        // ForceExpire runs on each entry's Perk.
        var activePerks = PerkManager.ActivePerks.ToArray();
        for (int i = 0; i < activePerks.Length; i++) 
        {
            PerkManager.ForceExpire(activePerks[i].Perk);
        }
    }

    public void Other_ShowLevelUpDialog()
    {
        // Shows the dialog for the current level with null as the second argument and an empty
        // completion callback.
        LevelUpDialog.Show(LevelManager.level, null, () =>
        {
        });
    }

    public void Other_ClearFacebookPromptDisplayed()
    {
        FacebookLoginPrompt.Reset();
    }

    public void Other_ShowFacebookPrompt()
    {
        FacebookLoginPrompt.Show("DebugConsole");
    }

    public void Other_ShowQuickStore()
    {
        QuickStoreCanvas.Show("MainMenu", null);
    }

    public void Other_ShowQuickStoreGoldenHand()
    {
        GoldenHandQuickStore.Show();
    }

    public void Other_DumpPoolStats()
    {
        ObjectPool.DumpPoolStats();
    }

    public void Other_ResetGoldenHandFTUE()
    {
    }

    public void Other_ResetGoldenHandCount()
    {
        // Runs as a coroutine because each UseHand call reports back through a callback.
        StartCoroutine(ResetGoldenHandCount());
    }

    /// <summary>
    /// Spends golden hands one at a time until handsAvailable reaches 0 or UseHand reports an
    /// error, waiting for each callback before the next call. Example: with 3 hands and no errors,
    /// UseHand is called three times, each call after the previous callback has set done.
    /// </summary>
    IEnumerator ResetGoldenHandCount()
    {
        bool done;
        string failure = null;
        while (failure == null && GoldenHandManager.handsAvailable > 0)
        {
            // done is cleared before each call so the inner loop waits for that call's own
            // callback.
            done = false;
            // The first error stops the loop and is logged.
            GoldenHandManager.UseHand((string error) =>
            {
                failure = error;
                done = true;
            });
            while (done == false)
            {
                // Yields one frame at a time until the callback sets done.
                yield return null;
            }
        }
        if (failure != null)
        {
            Debug.LogError(failure);
        }
    }


    public void Offers_Validate()
    {
        ValidateOffersDialog.Show();
    }

    /// <summary>
    /// Each offer action passes one fixed offer id to GrantOffer.
    /// </summary>
    public void Offer_Convert_Week_1()
    {
        GrantOffer("offer.uc.specialoffer.01");
    }

    public void Offer_Convert_Week_2()
    {
        GrantOffer("offer.uc.specialoffer.02.1");
    }

    public void Offer_Convert_Week_3()
    {
        GrantOffer("offer.uc.specialoffer.02.3");
    }

    public void Offer_Convert_Week_4()
    {
        GrantOffer("offer.uc.specialoffer.02.4");
    }

    public void Offer_Convert_Week_5()
    {
        GrantOffer("offer.uc.specialoffer.04");
    }

    public void Offer_Convert_Week_7()
    {
        GrantOffer("offer.uc.specialoffer.06");
    }

    public void Offer_Dolphin_50()
    {
        GrantOffer("offer.uc.specialoffer.20");
    }

    public void Offer_Minnow_20()
    {
        GrantOffer("offer.uc.specialoffer.50");
    }

    public void Offer_NonSpender_L3()
    {
        GrantOffer("offer.uc.special.newplayer");
    }

    public void Offer_Whale_100()
    {
        GrantOffer("offer.uc.specialoffer.100");
    }

    /// <summary>
    /// Shows an activity overlay while PlayFabManager grants the offer; the callback dismisses the
    /// overlay whether or not the grant failed, and shows a non-null error in the error canvas.
    /// </summary>
    void GrantOffer(string offerId)
    {
        var overlay = ActivityOverlay.Show();
        PlayFabManager.GrantOffer(offerId, (string error) =>
        {
            overlay.Dismiss();
            if (error != null)
            {
                ErrorCanvas.Show(error);
            }
        });
    }

    public void Other_ShowGoldenHandTutorial()
    {
        // HasShownTutorial is cleared before Show, the same way Other_ResetGoldenHandTutorial
        // clears it without showing anything.
        GoldenHandTutorialDialog.HasShownTutorial = false;
        GoldenHandTutorialDialog.Show();
    }

    public void Other_ResetGoldenHandTutorial()
    {
        GoldenHandTutorialDialog.HasShownTutorial = false;
    }

    public void Other_ResetMugginsUnlock()
    {
        UnlockManager.LockItem("locked.muggins");
    }

    public void Other_ShowMugginsUnlock()
    {
        // The item is fetched, then locked again before MainMenuUnlockedDialog shows it; the
        // shotgun action follows the same order with locked.shotgun.
        var itemId = "locked.muggins";
        var item = UnlockManager.GetItem(itemId);
        UnlockManager.LockItem(itemId);
        MainMenuUnlockedDialog.Show(item);
    }

    public void Other_ResetShotgunUnlock()
    {
        UnlockManager.LockItem("locked.shotgun");
    }

    public void Other_ShowShotgunUnlock()
    {
        var itemId = "locked.shotgun";
        var item = UnlockManager.GetItem(itemId);
        UnlockManager.LockItem(itemId);
        MainMenuUnlockedDialog.Show(item);
    }

    public void Other_SendAppInvite()
    {
        FacebookManager.SendAppInvite(null);
    }

    public void Other_ShowDifficultyUnlocked_Bronze()
    {
        DifficultyUnlockedDialog.Show(LeagueType.Bronze);
    }

    public void Other_ShowDifficultyUnlocked_Silver()
    {
        DifficultyUnlockedDialog.Show(LeagueType.Silver);
    }

    public void Other_ShowDifficultyUnlocked_Gold()
    {
        DifficultyUnlockedDialog.Show(LeagueType.Gold);
    }

    public void Other_ShowDifficultyUnlocked_Platinum()
    {
        DifficultyUnlockedDialog.Show(LeagueType.Platinum);
    }

    public void Other_ShowDifficultyUnlocked_Diamond()
    {
        DifficultyUnlockedDialog.Show(LeagueType.Diamond);
    }

    public void Other_ShowDifficultyUnlocked_Plutonium()
    {
        DifficultyUnlockedDialog.Show(LeagueType.Plutonium);
    }

    public void Other_ShowTestRewardedVideo()
    {
        // A false sucess only logs that no rewarded ad came back; otherwise the count from the
        // callback is logged.
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.Test, (bool sucess, int count)=>
        {
            if (sucess == false)
            {
                Debug.Log("No rewarded ad");
            }
            else
            {
                Debug.LogFormat("Reward: {0}", count);
            }
        });
    }

    public void Other_ShowFTUE()
    {
        AppController.ShowFTUE();
    }

    public void Other_ShowNotificationOffer()
    {
    }

    public void Other_Crash()
    {
        Fabric.Crashlytics.Crashlytics.Crash();

    }

    public void Other_ShowChallengeReview()
    {
        // forceDisplay is set before Show and is not cleared here; the dialog gets the literal id
        // string "challengeId".
        ChallengeFeedbackDialog.forceDisplay = true;
        ChallengeFeedbackDialog.Show("challengeId");
    }

    public void Other_ShowGift()
    {
        GiftCollectionDialog.Show();
    }

    public void Other_ResetApplication()
    {
        ResetDialog.Show((bool reset) =>
        {
            // The application is reset only when the dialog reports true.
            if (reset == true)
            {
                AppController.ResetApplication();
            }
        });
    }

    public void Video_ShowXPDoubler()
    {
        ShowVideoOffer(AdManager.RewardedAdLocation.XPBonusOffer);
    }

    public void Video_ShowLevelUp()
    {
        ShowVideoOffer(AdManager.RewardedAdLocation.LevelUp);
    }

    public void Video_ShowGoldenHand()
    {
        ShowVideoOffer(AdManager.RewardedAdLocation.GoldenHand);
    }

    public void Video_ShowRecharge()
    {
        ShowVideoOffer(AdManager.RewardedAdLocation.CompleteRecharge);
    }

    /// <summary>
    /// When no incentivized ad is ready for the location, only a load starts and nothing is shown,
    /// so a second call is needed to show it; when one is ready, it is shown with an empty
    /// callback.
    /// </summary>
    void ShowVideoOffer(AdManager.RewardedAdLocation location)
    {
        if (AdManager.HasIncentivizedAd(location) == false)
        {
            Debug.Log("Loading ad");
            AdManager.LoadRewardedVideo(location);
        }
        else
        {
            Debug.Log("Showing ad");
            AdManager.ShowIncentivizedAd(location, (bool succes, int value)=>
            {

            });
        }

    }

    public void Board_OverridesClear()
    {
        // Clears the override flag for all three modes.
        Board_OverrideClear(GameMode.Classic);
        Board_OverrideClear(GameMode.Muggins);
        Board_OverrideClear(GameMode.Shotgun);
    }

    public void Board_OverrideClassic()
    {
        Board_Override(GameMode.Classic);
    }

    public void Board_OverrideMuggins()
    {
        Board_Override(GameMode.Muggins);
    }

    public void Board_OverrideShotgun()
    {
        Board_Override(GameMode.Shotgun);
    }

    void Board_Override(GameMode gameMode)
    {
        // Keys are the mode name, a colon and a suffix; for Classic the writes are
        // Classic:override=1, Classic:p1=120, Classic:p1p=119, Classic:p2=20 and Classic:p2p=19.
        string overrideKey = gameMode.ToString() + ":" + "override";
        string p1Key = gameMode.ToString() + ":" + "p1";
        string p1pKey = gameMode.ToString() + ":" + "p1p";
        string p2Key = gameMode.ToString() + ":" + "p2";
        string p2pKey = gameMode.ToString() + ":" + "p2p";

        PlayerPrefs.SetInt(overrideKey, 1);
        PlayerPrefs.SetInt(p1Key, 120);
        PlayerPrefs.SetInt(p1pKey, 119);
        PlayerPrefs.SetInt(p2Key, 20);
        PlayerPrefs.SetInt(p2pKey, 19);
    }

    void Board_OverrideClear(GameMode gameMode)
    {
        string overrideKey = gameMode.ToString() + ":" + "override";
        // Only the override flag is deleted; the p1, p1p, p2 and p2p keys stay stored.
        PlayerPrefs.DeleteKey(overrideKey);
    }

    public void CVA_GoldenHand_Trigger()
    {
        // Only sets the force flag; the dialog itself is not shown here.
        GoldenHandVideoAdDialog.ForceNextDisplay = true;
    }

    public void CVA_GoldenHand_Reset()
    {
        // Sets all three counters to 0 and the force flag to false.
        GoldenHandVideoAdDialog.LastGameDisplayed = 0;
        GoldenHandVideoAdDialog.ConsecutiveRejectionCount = 0;
        GoldenHandVideoAdDialog.NextGameCount = 0;
        GoldenHandVideoAdDialog.ForceNextDisplay = false;
    }

    public void CVA_Recharging_Reset()
    {
        RechargingChallenge.nextChallengeCount = 0;
    }
}
