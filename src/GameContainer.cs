/*
 * Draws a two-seat cribbage table in Unity and animates each move that the game logic applies.
 * LoadBoard rebuilds the card objects from a GameBoard snapshot. After that, the host calls
 * ApplyMove with a completion handler. ApplyMove sends the move to a coroutine or callback chain,
 * and that chain ends in SignalMoveCompleted, which hands the move back to the host. User input
 * goes the other way: setting UserInputEnabled wires the taps allowed in the current stage, drags
 * are resolved in OnEndDrag, and both build moves that MakeMove passes to myDelegate.
 */
using CardLibrary;
using Cribbage;
using GeometryExtensions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

public class GameContainer : MonoBehaviour,
IBeginDragHandler, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// Receives user moves through GameContainerMakeMove, plus the round-summary-finished and
    /// exit-game calls.
    /// </summary>
    public GameContainerDelegate myDelegate; //views
    [SerializeField]
    [Header("Animation Settings")]
    protected float cutCardDisplayDuration = 0.3f;
    [SerializeField]
    protected float cutCardDisplayScale = 1.2f;
    [SerializeField]
    [Header("Position References")]
    protected Transform[] dealPositions;      //Locations where cards get dealt from.
    [SerializeField]
    protected Transform[] cribLocations;      //Locations where crib goes to...
    [SerializeField]
    protected Transform[] scoreNotificationsLocations;   //Locations where score indicators pop up.
    [SerializeField]
    protected RectTransform[] cutCardLocations; //Locations where player's cut card goes (same location as nn in current game).
    [SerializeField]
    protected Transform topCardLocation;      //Locations values for each of the available locations.
    [SerializeField]
    protected RectTransform cutCardStartPosition;  //Locations of the card deck during the cut phase.
    [SerializeField]
    [Header("Controllers")]
    protected CribController cribController;
    [SerializeField]
    protected HandController[] handControllers;   //Index 0 is always local player.
    [SerializeField]
    protected CurrentPlayerIndicator[] playerIndicators;

    [Header("Prefabs")]
    [SerializeField]
    protected Transform goMessagePrefab;
    [SerializeField]
    protected Transform initialCutNotificationPrefab;
    [SerializeField]
    protected Transform initialCutInstructionsPrefab;
    [Header("Notification Prefabs")]
    [SerializeField]
    protected Transform countNotificationPrefab;
    [SerializeField]
    protected Transform opponentCountNotificationPrefab;
    [SerializeField]
    protected Transform scoreNotificationPrefab;
    [SerializeField]
    protected Transform hintNotificationPrefab;
    [Header("Dialog Prefabs")]
    [SerializeField]
    protected Transform discardDialogPrefab;
    [SerializeField]
    protected Transform cardCountDialogPrefab;
    [SerializeField]
    protected Transform roundSummaryDialogPrefab;

    [Header("Game Objects")]
    [SerializeField]
    protected CardPlayController cardPlayController;
    [SerializeField]
    protected PegBoardController pegBoardController;
    [SerializeField]
    protected PlayScoreIndicator playScoreIndicator;
    [SerializeField]
    protected PostMugNotification postMugNotification;
    [SerializeField]
    protected NoMugNotification noMugNotification;
    [SerializeField]
    protected RectTransform deckImage;

    /// <summary>
    /// Null until LoadBoard runs. Update and OnBeginDrag return at once while it is null, and the
    /// UserInputEnabled setter reads it without a check.
    /// </summary>
    protected GameBoard board;
    private bool userInputEnabled;
    /// <summary>
    /// Reset to false each time input is enabled and set to true once a hint has been shown, so
    /// each input period shows at most one hint.
    /// </summary>
    private bool haveShownHint;
    /// <summary>
    /// Time.time when input was last enabled; Update measures the three-second hint delay from it.
    /// </summary>
    private float userInputEnabledTimeStamp;

    /// <summary>
    /// Non-null from ApplyMove until SignalMoveCompleted, which is what IsApplyingMove reports.
    /// </summary>
    private Move moveBeingApplied;
    /// <summary>
    /// Stored by ApplyMove and run at most once, by SignalMoveCompleted.
    /// </summary>
    private Action<Move> moveCompletionHandler;

    /// <summary>
    /// One controller per GameDeck card during the initial cut. StartInitialCutPhase fills it, and
    /// CleanupCutMove destroys the cards and nulls the list.
    /// </summary>
    private List<CardController> initialCutCards;
    /// <summary>
    /// Created by ApplyCutDeckMove or lazily by ShowTopCard, hidden by HideTopCard and destroyed by
    /// ClearTopCard.
    /// </summary>
    private CardController topCard;

    /// <summary>
    /// Non-null only while a discard dialog exists. ShowDiscardDialog creates one only when this is
    /// null, and the dialog's finish handler nulls it again. The discard helpers return early while
    /// it is null.
    /// </summary>
    private DiscardDialogController discardDialogController;

    /// <summary>
    /// Also works as the flag that cut selection is already wired, since EnableInitialCutMove does
    /// nothing while it is set.
    /// </summary>
    private RectTransform cutInstructions;

    /// <summary>
    /// Set the first time the tutorial is shown, so this container shows the discard help at most
    /// once.
    /// </summary>
    private bool displayedDiscardHelp;

    private HintNotification hintNotification;

    /// <summary>
    /// Each of the ...ForPlayerId helpers maps board.MyPlayerId to slot 0 and every other id to
    /// slot 1. For example, with MyPlayerId 1, player 1 uses slot 0 and player 0 uses slot 1.
    /// </summary>
    private Transform DealPositionForPlayerId(int playerId)
    {
        if (playerId == board.MyPlayerId)
        {
            return dealPositions[0];
        }
        else
        {
            return dealPositions[1];
        }
    }

    private Transform CribLocationsForPlayerId(int playerId)
    {
        if (playerId == board.MyPlayerId)
        {
            return cribLocations[0];
        }
        else
        {
            return cribLocations[1];
        }
    }

    private Transform ScoreNotificationLocationForPlayerId(int playerId)
    {
        if (playerId == board.MyPlayerId)
        {
            return scoreNotificationsLocations[0];
        }
        else
        {
            return scoreNotificationsLocations[1];
        }
    }
    private Transform CutCardLocationForPlayerId(int playerId)
    {
        if (playerId == board.MyPlayerId)
        {
            return cutCardLocations[0];
        }
        else
        {
            return cutCardLocations[1];
        }
    }

    private HandController HandControllerForPlayerId(int playerId)
    {
        if (playerId == board.MyPlayerId)
        {
            return handControllers[0];
        }
        else
        {
            return handControllers[1];
        }
    }

    private CurrentPlayerIndicator PlayerIndicatorForPlayerId(int playerId)
    {
        if (playerId == board.MyPlayerId)
        {
            return playerIndicators[0];
        }
        else
        {
            return playerIndicators[1];
        }
    }

    /// <summary>
    /// Hides the deck, peg board, play area, indicators, total and starter so that nothing shows
    /// until LoadBoard or a move turns them on. topCard is still null here, so HideTopCard does
    /// nothing.
    /// </summary>
    void Awake()
    {
        HideDeckImage();
        HidePegBoard();
        HidePlayArea();
        HidePlayerIndicators();
        HidePlayScoreIndicator();
        HideTopCard();
    }

    /// <summary>
    /// Turning input on resets the hint timer and wires the current player's cards for the stage.
    /// Turning it off removes the handlers, selection and hover from that same hand. The hand is
    /// looked up through board.CurrentPlayer at the moment of the call.
    /// </summary>
    public virtual bool UserInputEnabled
    {
        get
        {
            return userInputEnabled;
        }
        set
        {
            userInputEnabled = value;
            if (userInputEnabled)
            {
                haveShownHint = false;
                userInputEnabledTimeStamp = Time.time;

                if (board.Stage == GameStage.InitialCut)
                {
                    // The cut cards belong to no hand, so the initial cut has its own wiring.
                    EnableInitialCutMove();
                }
                else if (board.Stage == GameStage.PlayCards)
                {
                    SetCurrentPlayer(board.CurrentPlayer);
                    ShowPlayArea();
                    ShowPlayScoreIndicator();

                    foreach (CardController cc in HandControllerForPlayerId(board.CurrentPlayer).cards)
                    {
                        // A null move means this card cannot be played now. Such a card is set
                        // Selected and gets no handler.
                        Move move = board.GetMoveForCard(cc.Card);
                        cc.Selected = move == null;
                        cc.HilightOnHover = move != null;
                        if (move != null)
                        {
                            // Input is checked again when the tap happens, because it may have
                            // been disabled since the handler was wired. The handler removes
                            // itself before sending the move, so a second tap does not send it
                            // twice.
                            cc.CardSelected = (CardController controller) => {
                                if (userInputEnabled)
                                {
                                    cc.CardSelected = null;
                                    MakeMove(move);
                                }
                            };
                        }
                        else
                        {
                            cc.CardSelected = null;
                        }
                    }
                }
                else if (board.Stage == GameStage.Discard)
                {
                    foreach (CardController cc in HandControllerForPlayerId(board.CurrentPlayer).cards)
                    {
                        // Every card in the hand can be tapped, and DiscardCardSelected decides
                        // whether the tap discards or restores it.
                        cc.CardSelected = DiscardCardSelected;
                        cc.HilightOnHover = true;
                    }
                }
            }
            else
            {
                foreach (CardController cc in HandControllerForPlayerId(board.CurrentPlayer).cards)
                {
                    cc.CardSelected = null;
                    cc.Selected = false;
                    cc.HilightOnHover = false;
                }
            }
        }
    }

    void ClearCurrentPlayer()
    {
        SetCurrentPlayer(-1);
    }
    /// <summary>
    /// An id of -1 gives a null indicator, so no indicator matches and all of them are switched
    /// off.
    /// </summary>
    void SetCurrentPlayer(int playerId)
    {
        this.ShowPlayerIndicators();

        CurrentPlayerIndicator indicatorForPlayer = playerId == -1 ? null : PlayerIndicatorForPlayerId(playerId);

        for (int i = 0; i < board.Configuration.PlayerCount; ++i)
        {
            playerIndicators[i].IsCurrentPlayer = playerIndicators[i] == indicatorForPlayer;
        }
    }

    public bool IsApplyingMove
    {
        get
        {
            return moveBeingApplied != null;
        }
    }


    /// <summary>
    /// Searches every CardController in the scene for one whose Card equals the given card, so the
    /// cost grows with the number of card objects. Returns the first match, or null after logging.
    /// </summary>
    private CardController controllerForCard(PlayingCard card)
    {
        CardController[] controllers = FindObjectsOfType<CardController>();
        foreach (CardController cc in controllers)
        {
            if (cc.Card.Equals(card))
            {
                return cc;
            }
        }
        Debug.Log("Did not find card: " + card + "; in " + controllers);
        return null;
    }

    /// <summary>
    /// Input is disabled first, so the user cannot act while the move is animating. The move and
    /// handler are stored before the branch starts, so the branch can read them and
    /// SignalMoveCompleted can return them. Most types start a coroutine; Count starts a callback
    /// chain. A branch finishes the move by calling SignalMoveCompleted. The direct casts throw if
    /// a move's Type disagrees with its class.
    /// </summary>
    public virtual void ApplyMove(Move move, Action<Move> completionHandler)
    {
        UserInputEnabled = false;

        moveBeingApplied = move;
        moveCompletionHandler = completionHandler;

        if (move.Type == MoveType.Cut)
        {
            StartCoroutine(ApplyCutMove((CutMove)move));
        }
        else if (move.Type == MoveType.Deal)
        {
            StartCoroutine(ApplyDealMove((DealMove)move));

        }
        else if (move.Type == MoveType.GoldenHand)
        {
            StartCoroutine(ApplyGoldenHandMove(move as GoldenHandMove));
        }
        else if (move.Type == MoveType.Discard)
        {
            StartCoroutine(ApplyDiscardMove((DiscardMove)move));
        }
        else if (move.Type == MoveType.CutDeck)
        {
            StartCoroutine(ApplyCutDeckMove((CardMove)move));
        }
        else if (move.Type == MoveType.GoldenHandPlay)
        {
            StartCoroutine(ApplyGoldenHandPlayMove(move as GoldenHandPlayMove));
        }
        else if (move.Type == MoveType.CardPlay)
        {
            StartCoroutine(ApplyCardMove((CardMove)move));
        }
        else if (move.Type == MoveType.Go)
        {
            StartCoroutine(ApplyGoMove(move as GoMove));
        }
        else if (move.Type == MoveType.EndRound)
        {
            StartCoroutine(ApplyEndRoundMove(move as EndRoundMove));
        }
        else if (move.Type == MoveType.Count)
        {
            ApplyCountMove(move as CountMove);
        }
        else
        {
            HandleAdditionalMoveType(move);
        }
    }

    /// <summary>
    /// Hook for move types the main dispatch does not cover; subclasses can override it.
    /// </summary>
    protected virtual void HandleAdditionalMoveType(Move move)
    {
        // Muggins: a mug or its refusal ends like a count, after its notification (scene objects).
        if (move.Type == MoveType.Mug)
        {
            // Pegs are synced to the board before the count finishes, because the mug has changed
            // the scores.
            postMugNotification.Show((MugMove)move, () => { pegBoardController.SyncPegsToBoard(); CountNotificationFinished(move); });
        }
        else if (move.Type == MoveType.NoMug)
        {
            noMugNotification.Show(() => CountNotificationFinished(move));
        }
        else
        {
            Debug.LogError("Don't know how to apply " + move.Type);
        }
    }

    /// <summary>
    /// Animates the chosen cut card to the cutting player's spot. If the board is still in
    /// InitialCut afterwards, the move completes at once. Otherwise the cut-notification is shown,
    /// and its dismissal starts CleanupCutMove, which completes the move.
    /// </summary>
    private IEnumerator ApplyCutMove(CutMove move)
    {
        CardController foundCard = null;
        CardController[] cards = FindObjectsOfType<CardController>();
        for (int i = 0; i < cards.Length; ++i)
        {
            if (cards[i].Card.Equals(move.Card))
            {
                foundCard = cards[i];
                break;
            }
        }

        Vector3 cutCardLocation = CutCardLocationForPlayerId(move.Player).localPosition;

        foundCard.AnimateToPosition(cutCardLocation, cutCardDisplayDuration);
        iTween.ScaleTo(foundCard.gameObject, Vector3.one * cutCardDisplayScale, cutCardDisplayDuration);
        foundCard.Flip();
        yield return new WaitForSeconds(cutCardDisplayDuration);

        if (board.Stage != GameStage.InitialCut)
        {
            //We are in the middle of a game.  Show notification that this is the "orginal dealer" cut, and post it.

            //Create new object
            InitialCutNotification n = ShowNotification<InitialCutNotification>(initialCutNotificationPrefab, () =>
            {
                StartCoroutine(CleanupCutMove());
            });
            n.Board = board;
        }
        else
        {
            SignalMoveCompleted();
        }
    }

    /// <summary>
    /// Sweeps all cut cards to the current player's deal position, destroys them, shows the peg
    /// board and completes the move. For example, with 52 cards card 0 waits 0.025×52 = 1.3 s and
    /// the last card waits 0.025 s. Each move takes 0.25 s, so the total wait of 0.025×52 + 0.25 =
    /// 1.55 s covers the latest arrival.
    /// </summary>
    private IEnumerator CleanupCutMove()
    {
        SoundManager.PlaySound("cleanupCutCards");

        float cardSpeed = 0.25f;
        float cardDelay = 0.025f;
        float totalDuration = cardDelay * initialCutCards.Count + cardSpeed;

        for (int i = 0; i < initialCutCards.Count; ++i)
        {
            CardController cc = initialCutCards[i];
            Hashtable args = new Hashtable();
            args.Add("delay", cardDelay * (initialCutCards.Count - i));
            args.Add("position", DealPositionForPlayerId(board.CurrentPlayer).localPosition);
            args.Add("time", cardSpeed);
            args.Add("isLocal", true);
            iTween.MoveTo(cc.gameObject, args);
        }

        yield return new WaitForSeconds(totalDuration);

        foreach (CardController cc in initialCutCards)
        {
            cc.Destroy();
        }
        // initialCutCards is nulled after its cards are destroyed, so later code cannot reach
        // destroyed controllers through it.
        initialCutCards = null;

        DisplayPegBoard();

        SignalMoveCompleted();
    }

    private void ShowPlayArea()
    {
        cardPlayController.gameObject.SetActive(true);
    }
    private void HidePlayArea()
    {
        cardPlayController.gameObject.SetActive(false);
    }
    private void ShowPlayerIndicators()
    {
        foreach (CurrentPlayerIndicator indicator in playerIndicators)
        {
            indicator.gameObject.SetActive(true);
        }
    }
    private void HidePlayerIndicators()
    {
        foreach (CurrentPlayerIndicator indicator in playerIndicators)
        {
            indicator.gameObject.SetActive(false);
        }
    }

    private void ShowDeckImage()
    {
        deckImage.gameObject.SetActive(true);
    }

    private void HideDeckImage()
    {
        deckImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// The board is assigned on every display, so the pegs reflect whichever board is currently
    /// loaded.
    /// </summary>
    private void DisplayPegBoard()
    {
        pegBoardController.gameObject.SetActive(true);
        pegBoardController.Board = board;
    }

    private void HidePegBoard()
    {
        pegBoardController.gameObject.SetActive(false);
    }

    private void ShowPlayScoreIndicator()
    {
        playScoreIndicator.gameObject.SetActive(true);
        // Shown with the board's current total, so it is up to date when it appears.
        playScoreIndicator.Total = board.CurrentTotal;
    }
    private void HidePlayScoreIndicator()
    {
        playScoreIndicator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Empties the crib and both hands, marks the dealer, then deals one card at a time in seat
    /// order, starting with the player after the dealer. Each card starts at the dealer's deal
    /// position. After a 0.5 s pause the hands are re-laid out and the move completes.
    /// </summary>
    private IEnumerator ApplyDealMove(DealMove move)
    {

        if (board.Stage == GameStage.Discard)
        {
            // When the board is in Discard stage, the crib area is shown for CribPlayer, and
            // ClearCrib then empties it for the new round.
            PresentCribImage();
        }

        ClearCrib();

        handControllers[0].Clear();
        handControllers[1].Clear();

        SetCurrentPlayer(move.Player);

        Vector3 dealLocation = DealPositionForPlayerId(move.Player).localPosition;
        float delay = 0.05f;

        // With two players and dealer 0, startingPlayerId is 1, so cards go to 1, 0, 1, 0 and so
        // on.
        int startingPlayerId = (move.Player + 1) % board.Configuration.PlayerCount;

        // The number of rounds comes from the first hand, so every dealt hand must hold at least
        // that many cards.
        for (int cardIndex = 0; cardIndex < move.DealtCards[0].Count; ++cardIndex)
        {
            for (int playerId = 0; playerId < move.DealtCards.Length; ++playerId)
            {
                int index = (playerId + startingPlayerId) % board.Configuration.PlayerCount;

                Vector3 playerHandLocation = HandControllerForPlayerId(index).transform.localPosition;
                Quaternion playerHandRotation = HandControllerForPlayerId(index).transform.localRotation;

                PlayingCard card = move.DealtCards[index][cardIndex];

                CardController cc = CardFactory.controllerForCard(card);
                cc.transform.SetParent(this.transform, false);
                cc.transform.localPosition = dealLocation;
                HandControllerForPlayerId(index).Add(cc);
                // Only the local player's face-down cards are turned over, so the opponent's cards
                // keep the state they were dealt in.
                if (index == board.MyPlayerId && card.CurrentState == CardState.FaceDown)
                {
                    cc.Flip();
                }

                float duration = 0.4f;
                cc.AnimateToPosition(playerHandLocation, duration);

                yield return new WaitForSeconds(delay);

                // The turn starts 0.05 s after the move, once the next card has been queued.
                cc.AnimateToRotation(playerHandRotation, duration);
            }
        }

        yield return new WaitForSeconds(0.5f);

        for (int playerId = 0; playerId < handControllers.Length; ++playerId)
        {
            handControllers[playerId].RearrangeCards(0.5f);
        }

        SignalMoveCompleted();
    }

    /// <summary>
    /// First returns any cards still in the discard dialog to the current player's hand. Then it
    /// sweeps the mover's hand off-screen, replaces it with newHand as gold cards that arrive face
    /// down and enlarged, reveals them one by one, and re-lays out the hand before completing. The
    /// dialog and the peg board are hidden during the swap and shown again afterwards.
    /// discardDialogController must exist here.
    /// </summary>
    private IEnumerator ApplyGoldenHandMove(GoldenHandMove move)
    {
        //Move cards out of dialog
        if (discardDialogController.Count > 0)
        {
            foreach (CardController cc in discardDialogController.CardControllers)
            {
                // Empty dialog slots are skipped.
                if (cc == null) continue;

                discardDialogController.Remove(cc);
                HandControllerForPlayerId(board.CurrentPlayer).Add(cc);
            }
            HandControllerForPlayerId(board.CurrentPlayer).RearrangeCards(.25f);

            yield return new WaitForSeconds(.3f);
        }

        //Hide the X dialog that has the discard
        discardDialogController.gameObject.SetActive(false);
        pegBoardController.gameObject.SetActive(false);

        HandController playerHandController = HandControllerForPlayerId(move.Player);

        //set locations
        Vector3[] initialPositions = playerHandController.cardPositions;
        // Targets are copied from the hand slots and then adjusted. For example, a slot at (100,
        // −300) with a deal y of −800 gives off-screen (100, −800), centre (150, 0) and midpoint
        // (100, −400).
        Vector3[] offscreenPositions = new Vector3[initialPositions.Length];
        Vector3[] centerPositions = new Vector3[initialPositions.Length];
        Vector3[] midCenterPositions = new Vector3[initialPositions.Length];

        initialPositions.CopyTo(offscreenPositions, 0);
        initialPositions.CopyTo(centerPositions, 0);
        initialPositions.CopyTo(midCenterPositions, 0);

        for (int i = 0; i < offscreenPositions.Length; i++)
        {
            offscreenPositions[i].y = DealPositionForPlayerId(move.Player).localPosition.y;

            centerPositions[i].x *= 1.5f;
            centerPositions[i].y = 0;

            midCenterPositions[i].y = (offscreenPositions[i].y + centerPositions[i].y) / 2;
        }

        Vector3[] path = new Vector3[3];
        float moveOffScreenDuration = .5f;

        // Each card follows initial → midpoint → off-screen. Starts are staggered by 0.08 s, and
        // the extra wait below lets the last card finish its 0.5 s move. With six cards, that is
        // 0.48 s + 0.5 s.
        for (int i = 0; i < playerHandController.cards.Count; i++)
        {
            path[0] = initialPositions[i];
            path[1] = midCenterPositions[i];
            path[2] = offscreenPositions[i];

            //Animate this card off-screen
            iTween.MoveTo(playerHandController.cards[i].gameObject,
                iTween.Hash(
                    "path", path,
                    "movetopath", false,
                    "time", moveOffScreenDuration,
                    "isLocal", true,
                    "easetype", "linear"
                )
            );

            SoundManager.PlaySound("cardMove");

            yield return new WaitForSeconds(.08f);
        }

        yield return new WaitForSeconds(moveOffScreenDuration);

        //Destroy current hand and put in new cards
        playerHandController.Clear();

        // Each new card is forced face down before its controller is built, so it arrives hidden
        // until Reveal. The cast needs CardFactory to return a GoldCardController. newHand must
        // not be longer than the old slot array.
        for (int i = 0; i < move.newHand.Count; ++i)
        {
            move.newHand[i].CurrentState = CardState.FaceDown;
            GoldCardController cc = (GoldCardController)CardFactory.controllerForCard(move.newHand[i]);

            cc.transform.SetParent(this.transform, false);
            cc.transform.localPosition = offscreenPositions[i];
            playerHandController.Add(cc);

            cc.transform.localScale = Vector3.one * 1.5f;

            //Animate in new card
            cc.AnimateToPosition(centerPositions[i], .5f);

            SoundManager.PlaySound("goldenCardMove");
            yield return new WaitForSeconds(.05f);
        }

        yield return new WaitForSeconds(.5f);

        // Reveals each card 0.1 s apart, after the 0.5 s entry animation has had time to finish.
        for (int i = 0; i < playerHandController.cards.Count; i++)
        {
            GoldCardController cc = playerHandController.cards[i] as GoldCardController;

            cc.Reveal();

            yield return new WaitForSeconds(.1f);
        }

        yield return new WaitForSeconds(1.0f);  //pause at the end

        playerHandController.RearrangeCards(.1f);
        SoundManager.PlaySound("goldenCardMove");

        yield return new WaitForSeconds(.1f);  //pause at the end

        discardDialogController.gameObject.SetActive(true);
        pegBoardController.gameObject.SetActive(true);

        SignalMoveCompleted();
    }

    /// <summary>
    /// Performs the same off-screen swap, reveal and re-layout as ApplyGoldenHandMove, but only the
    /// peg board is hidden, and no discard dialog is involved.
    /// </summary>
    private IEnumerator ApplyGoldenHandPlayMove(GoldenHandPlayMove move)
    {

        pegBoardController.gameObject.SetActive(false);

        HandController playerHandController = HandControllerForPlayerId(move.Player);

        //set locations
        Vector3[] initialPositions = playerHandController.cardPositions;
        Vector3[] offscreenPositions = new Vector3[initialPositions.Length];
        Vector3[] centerPositions = new Vector3[initialPositions.Length];
        Vector3[] midCenterPositions = new Vector3[initialPositions.Length];

        initialPositions.CopyTo(offscreenPositions, 0);
        initialPositions.CopyTo(centerPositions, 0);
        initialPositions.CopyTo(midCenterPositions, 0);

        for (int i = 0; i < offscreenPositions.Length; i++)
        {
            offscreenPositions[i].y = DealPositionForPlayerId(move.Player).localPosition.y;

            centerPositions[i].x *= 1.5f;
            centerPositions[i].y = 0;

            midCenterPositions[i].y = (offscreenPositions[i].y + centerPositions[i].y) / 2;
        }

        Vector3[] path = new Vector3[3];
        float moveOffScreenDuration = .5f;

        for (int i = 0; i < playerHandController.cards.Count; i++)
        {
            path[0] = initialPositions[i];
            path[1] = midCenterPositions[i];
            path[2] = offscreenPositions[i];

            //Animate this card off-screen
            iTween.MoveTo(playerHandController.cards[i].gameObject,
                iTween.Hash(
                    "path", path,
                    "movetopath", false,
                    "time", moveOffScreenDuration,
                    "isLocal", true,
                    "easetype", "linear"
                )
            );

            SoundManager.PlaySound("cardMove");

            yield return new WaitForSeconds(.08f);
        }

        yield return new WaitForSeconds(moveOffScreenDuration);

        //Destroy current hand and put in new cards
        playerHandController.Clear();

        for (int i = 0; i < move.newHand.Count; ++i)
        {
            move.newHand[i].CurrentState = CardState.FaceDown;
            GoldCardController cc = (GoldCardController)CardFactory.controllerForCard(move.newHand[i]);

            cc.transform.SetParent(this.transform, false);
            cc.transform.localPosition = offscreenPositions[i];
            playerHandController.Add(cc);

            cc.transform.localScale = Vector3.one * 1.5f;

            //Animate in new card
            cc.AnimateToPosition(centerPositions[i], .5f);

            SoundManager.PlaySound("goldenCardMove");
            yield return new WaitForSeconds(.05f);
        }

        yield return new WaitForSeconds(.5f);

        for (int i = 0; i < playerHandController.cards.Count; i++)
        {
            GoldCardController cc = playerHandController.cards[i] as GoldCardController;

            cc.Reveal();

            yield return new WaitForSeconds(.1f);
        }

        yield return new WaitForSeconds(1.0f);  //pause at the end

        playerHandController.RearrangeCards(.1f);
        SoundManager.PlaySound("goldenCardMove");

        yield return new WaitForSeconds(.1f);  //pause at the end

        pegBoardController.gameObject.SetActive(true);

        SignalMoveCompleted();
    }

    /// <summary>
    /// Shows the crib area and lays it out for the board's current crib owner.
    /// </summary>
    private void PresentCribImage()
    {
        cribController.gameObject.SetActive(true);
        cribController.PresentForPlayer(board.CribPlayer);
    }

    /// <summary>
    /// Shows the deck and builds the starter card at topCardLocation. If the crib is visible, it
    /// collapses and moves to the crib owner's side first. Scoring then runs through
    /// DisplayExplanationScoreNotification, which completes the move.
    /// </summary>
    private IEnumerator ApplyCutDeckMove(CardMove move)
    {
        ShowDeckImage();

        //Create top card from move
        move.Card.CurrentState = CardState.FaceDown;
        CardController cc = CardFactory.controllerForCard(move.Card);
        cc.transform.SetParent(this.transform, false);
        cc.transform.localPosition = topCardLocation.localPosition;
        topCard = cc;
        cc.Flip();

        if (cribController != null && cribController.gameObject.activeInHierarchy)
        {
            bool done = false;
            cribController.Collapse(() =>
            {
                cribController.AnimateMoveToPlayer(CribLocationsForPlayerId(board.CribPlayer), () =>
                {
                    done = true;
                });
            });
            // Polls once per frame until the crib animation callback sets done. The move cannot
            // complete before AnimateMoveToPlayer reports back.
            while (!done)
            {
                yield return null;
            }
        }

        //Show explanation score notification
        yield return StartCoroutine(DisplayExplanationScoreNotification(move));
    }

    /// <summary>
    /// Finds both discarded cards by searching the scene. A card not yet in the crib is taken from
    /// the mover's hand and added to the crib. A local card already placed by the dialog is not
    /// moved again. Any face-down card is flipped. The 0.5 s pause happens only if something moved
    /// or flipped.
    /// </summary>
    private IEnumerator ApplyDiscardMove(DiscardMove move)
    {
        List<CardController> cards = new List<CardController>();
        cards.Add(controllerForCard(move.FirstCard));
        cards.Add(controllerForCard(move.SecondCard));

        Debug.Log("ApplyDiscardMove: " + JsonConvert.SerializeObject(move) + "\n" + "cards[0]: " + cards[0] + "\n" + "cards[1]: " + cards[1]);

        bool moved = false;
        bool flipped = false;

        HandController handController = HandControllerForPlayerId(move.Player);
        Debug.Log("ApplyDiscardMove: " + handController.gameObject.name);
        foreach (CardController cc in cards)
        {
            if (!cribController.Contains(cc))
            {
                handController.Remove(cc);
                cribController.AddInPlace(cc, 0.5f);
                moved = true;
            }
            if (cc.Card.CurrentState == CardState.FaceDown)
            {
                cc.Flip();
                flipped = true;
            }
        }
        if (moved || flipped)
        {
            yield return new WaitForSeconds(0.5f);
        }
        cards[0].PlayMoveSound();
        handController.RearrangeCards(0.5f);

        SignalMoveCompleted();
    }

    /// <summary>
    /// Moves the played card from the hand into the play area, turns face-down cards over, waits
    /// for the 0.5 s animation, and then lets DisplayExplanationScoreNotification score the play
    /// and complete the move.
    /// </summary>
    private IEnumerator ApplyCardMove(CardMove move)
    {
        SetCurrentPlayer(move.Player);
        ShowPlayScoreIndicator();
        ShowPlayArea();

        CardController cc = controllerForCard(move.Card);
        // The card's tap handler and hover are removed so it cannot be used again from the play
        // area.
        cc.CardSelected = null;
        cc.HilightOnHover = false;
        cc.ClearAnimations();
        cc.BringToFront();
        HandControllerForPlayerId(move.Player).Remove(cc);
        cardPlayController.AddInPlace(cc, 0.5f);
        if (cc.Card.CurrentState == CardState.FaceDown)
        {
            cc.Flip();
        }
        cc.PlayMoveSound();
        HandControllerForPlayerId(move.Player).RearrangeCards(0.5f);

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(DisplayExplanationScoreNotification(move));
    }

    /// <summary>
    /// Shared ending for every scored move. Each explanation line shows a notification while the
    /// pegs advance to a running total, and the next line waits until both are done. For example,
    /// with PreviousScore 10 and lines worth 2 and 3, the pegs stop at 12 and then at 15. If there
    /// are no points or no explanation lines, nothing is shown.
    /// </summary>
    private IEnumerator DisplayExplanationScoreNotification(ScoredMove move)
    {
        if (move.Points > 0 && move.Explanation.Count > 0)
        {
            int trackingScore = move.PreviousScore;
            pegBoardController.BeginScoreUpdate(move.Player);
            foreach (ExplanationMove explainMove in move.Explanation)
            {
                bool displayFinished = false;
                bool pegBoardFinished = false;

                Transform t = GameObject.Instantiate(scoreNotificationPrefab);
                t.SetParent(this.transform, false);
                ScoreNotification s = t.GetComponent<ScoreNotification>();

                s.position = ScoreNotificationLocationForPlayerId(move.Player).localPosition;
                s.move = explainMove;
                s.Finished = (ScoreNotification n) =>
                {
                    DestroyObject(s.gameObject);
                    displayFinished = true;
                };

                trackingScore += explainMove.Points;
                pegBoardController.ApplyScoreUpdate(trackingScore, () =>
                {
                    pegBoardFinished = true;
                });

                // Both flags are set by callbacks, so this loop yields frame by frame until the
                // notification and the peg move have both finished.
                while (!displayFinished || !pegBoardFinished)
                {
                    yield return null;
                }
            }
            pegBoardController.EndScoreUpdate();
        }
        // Runs even when nothing scored, so the play total follows each card played. The move
        // completes here.
        playScoreIndicator.Total = board.CurrentTotal;
        SignalMoveCompleted();
    }

    /// <summary>
    /// Marks the player who said Go and shows the Go notification. Dismissing it completes the move
    /// and destroys the notification.
    /// </summary>
    private IEnumerator ApplyGoMove(GoMove move)
    {
        SetCurrentPlayer(move.Player);

        Transform t = GameObject.Instantiate(goMessagePrefab);
        t.SetParent(this.transform, false);
        GoNotification go = t.GetComponent<GoNotification>();
        go.Dismissed = (GoNotification obj) =>
        {
            SignalMoveCompleted();
            DestroyObject(obj.gameObject);
        };
        // Waits one frame, so the new notification has gone through Unity's Start before
        // DisplayForPlayer runs.
        yield return null;
        go.DisplayForPlayer(move.Player);
    }

    /// <summary>
    /// After a 0.5 s pause, empties the play area and then scores the end-of-round points through
    /// the shared notification path.
    /// </summary>
    private IEnumerator ApplyEndRoundMove(EndRoundMove move)
    {
        yield return new WaitForSeconds(0.5f);

        cardPlayController.Clear();

        yield return StartCoroutine(DisplayExplanationScoreNotification(move));
    }

    /// <summary>
    /// Creates the discard dialog only if none exists, so repeated calls are ignored. The tutorial
    /// appears only once, on a FirstGameBoard, and only when the discard help setting is on.
    /// </summary>
    public virtual void ShowDiscardDialog()
    {
        if (discardDialogController == null)
        {
            bool showTutorialMessage = false;

            if (!displayedDiscardHelp && board is FirstGameBoard && AppController.IsFTUEDiscardHelpEnabled)
            {
                displayedDiscardHelp = true;
                showTutorialMessage = true;
            }

            RectTransform discardDialogTransform = Instantiate(discardDialogPrefab) as RectTransform;
            discardDialogTransform.SetParent(this.transform, false);
            discardDialogController = discardDialogTransform.GetComponent<DiscardDialogController>();
            discardDialogController.SetPlayer(board.CribPlayer);
            discardDialogController.DialogFinished += () =>
            {
                // The finished dialog must hold two cards: slot 0 becomes FirstCard and slot 1
                // becomes SecondCard.
                DiscardMove discardMove = new DiscardMove();
                discardMove.FirstCard = discardDialogController.Cards[0];
                discardMove.SecondCard = discardDialogController.Cards[1];
                foreach (CardController cc in HandControllerForPlayerId(board.CurrentPlayer).cards)
                {
                    cc.CardSelected = null;
                }
                MakeMove(discardMove);
                // Dropping the reference lets the next discard phase create a new dialog.
                discardDialogController = null;
            };
            // A card removed from the dialog returns to the end of the current hand and becomes
            // hoverable again.
            discardDialogController.CardRemoved += (CardController cc) =>
            {
                discardDialogController.Remove(cc);
                cc.HilightOnHover = true;
                HandControllerForPlayerId(board.CurrentPlayer).AddInPlace(cc, 0.5f);
            };
            if (showTutorialMessage)
            {
                discardDialogController.ShowFader();
                FTUEDiscardHelpDialog.Show(() =>
                {
                    discardDialogController.ShowReference();
                });
            }
        }
    }

    /// <summary>
    /// For the crib, the crib cards first animate to the crib owner's hand, and the dialog opens
    /// when that finishes.
    /// </summary>
    public virtual void ShowCountDialog()
    {
        if (board.Stage == GameStage.CountCrib)
        {
            cribController.AnimateMoveToHand(HandControllerForPlayerId(board.CribPlayer).transform, () =>
            {
                ShowCountDialogInternal();
            });
        }
        else
        {
            ShowCountDialogInternal();
        }
    }

    private void ShowCountDialogInternal()
    {
        ShowCountDialogInternal(CountDialogFinished);
    }

    /// <summary>
    /// When the configuration counts cards, the deck image and starter are removed before the
    /// dialog opens. When the dialog finishes, it is passed to the handler, which lets hand counts
    /// and mug entries share this dialog.
    /// </summary>
    protected void ShowCountDialogInternal(Action<CountDialogController> handler)
    {
        if (board.Configuration.CountCards)
        {
            HideDeckImage();
            ClearTopCard();
        }

        RectTransform countDialogTransform = Instantiate(cardCountDialogPrefab) as RectTransform;
        countDialogTransform.SetParent(this.transform, false);
        CountDialogController dialog = countDialogTransform.GetComponent<CountDialogController>();
        dialog.Board = board;
        dialog.DialogFinished += () =>
        {
            handler.Invoke(dialog);
        };
    }

    private void CountDialogFinished(CountDialogController controller)
    {
        // The board builds the count move, and the total entered by the user then replaces its
        // Points, with Autocount marked false.
        CountMove move = board.CountCards();
        move.Points = controller.Count;
        move.Autocount = false;
        MakeMove(move);
    }

    /// <summary>
    /// Muggins: in the count dialog the user enters the total they see in the opponent's count.
    /// </summary>
    public virtual void ShowMugDialog()
    {
        // The number entered is the user's claimed total, and MugMoveForTotal turns it into a mug
        // or a no-mug move.
        ShowCountDialogInternal((CountDialogController controller) =>
        {
            MakeMove(MugMoveForTotal(controller.Count));
        });
    }

    /// <summary>
    /// A total above the points counted is a mug, any other lets the count stand.
    /// </summary>
    protected Move MugMoveForTotal(int total)
    {
        // board must be a MugginsGameBoard, or the cast throws. For example, if 8 points were
        // counted, an entry of 8 or less gives the no-mug move, and an entry of 12 gives a mug
        // with Points 12.
        MugginsGameBoard mugginsBoard = (MugginsGameBoard)board;
        if (total <= mugginsBoard.CountMove.Points)
        {
            return mugginsBoard.GetNoMugMove();
        }
        MugMove move = mugginsBoard.GetMugMove();
        move.Points = total;
        return move;
    }
    /// <summary>
    /// Dismisses any hint notification and removes hint highlights from the current player's cards.
    /// </summary>
    private void ClearHint()
    {
        if (hintNotification != null)
        {
            hintNotification.Dismiss();
            hintNotification = null;
        }
        foreach (CardController cc in HandControllerForPlayerId(board.CurrentPlayer).cards)
        {
            cc.ClearHilightForHint();
        }
    }
    /// <summary>
    /// Every user move goes through here, so any shown hint is cleared before the move reaches the
    /// delegate.
    /// </summary>
    private void MakeMove(Move move)
    {
        ClearHint();
        myDelegate.GameContainerMakeMove(move);
    }

    /// <summary>
    /// Hides the play area, shows the starter and the deck, and empties both hands so ShowCardCount
    /// can rebuild the counted cards. For an autocounted crib, the crib first travels to its
    /// owner's hand. For a manual count, ShowCountDialog has already moved it, so it only
    /// disappears.
    /// </summary>
    private void ApplyCountMove(CountMove move)
    {
        HidePlayArea();
        HidePlayScoreIndicator();
        ShowTopCard();
        ShowDeckImage();
        handControllers[0].Clear();
        handControllers[1].Clear();

        if (move.isCrib)
        {
            if (move.Autocount)
            {
                cribController.AnimateMoveToHand(HandControllerForPlayerId(board.CribPlayer).transform, () =>
                {
                    cribController.Disappear(() =>
                    {
                        ShowCardCountWithNotification(move);
                    });
                });
            }
            else
            {
                cribController.Disappear(() =>
                {
                    ShowCardCountWithNotification(move);
                });
            }                
        }
        else
        {
            ShowCardCountWithNotification(move);
        }
    }

    /// <summary>
    /// Lays out the counted cards and then starts the count notification; subclasses can change
    /// this order.
    /// </summary>
    protected virtual void ShowCardCountWithNotification(CountMove move)
    {
        ShowCardCount(move, () =>
        {
            StartCoroutine(ShowCardCountNotification(move));
        });
    }

    /// <summary>
    /// Rebuilds the counted cards from board data, using the crib or the mover's hand. Each card
    /// starts at the deal position with the hand's rotation and is revealed. A crib completes
    /// through the zoom animation's callback; a hand calls the handler straight after re-layout.
    /// </summary>
    protected void ShowCardCount(CountMove move, Action handler)
    {
        CardCollection cards = null;
        Vector3 playerHandLocation = DealPositionForPlayerId(move.Player).localPosition;
        Quaternion playerHandRotation = HandControllerForPlayerId(move.Player).transform.localRotation;

        if (move.isCrib)
        {
            cards = board.CribCards;
        }
        else
        {
            cards = board.PlayerHands[move.Player];
        }

        foreach (PlayingCard card in cards)
        {
            CardController cc = CardFactory.controllerForCard(card);
            // The position is set before SetParent, and SetParent with false keeps it as a local
            // position, so it is measured under this transform.
            cc.transform.localPosition = playerHandLocation;
            cc.transform.SetParent(this.transform, false);
            cc.transform.localRotation = playerHandRotation;
            HandControllerForPlayerId(move.Player).AddInPlace(cc, 0.5f);
            cc.RevealCard();
        }
        if (move.isCrib)
        {
            HandControllerForPlayerId(move.Player).AddCardsWithZoomAnimation(() =>
            {
                handler.Invoke();
            });
        }
        else
        {
            HandControllerForPlayerId(move.Player).RearrangeCards(0.5f);
            handler.Invoke();
        }
    }



    /// <summary>
    /// Shows the count notification and moves the pegs. For example, with PreviousScore 40 and 8
    /// points, the pegs go to 48. A zero count uses the zero-point peg animation instead. It waits
    /// for both to finish before CountNotificationFinished.
    /// </summary>
    private IEnumerator ShowCardCountNotification(CountMove move)
    {
        bool pegUpdateFinished = false;
        bool notificationFinished = false;

        Transform prefab = null;
        if (board.IsMyMove(move))
        {
            prefab = countNotificationPrefab;
        }
        else
        {
            prefab = opponentCountNotificationPrefab;
        }

        Transform t = GameObject.Instantiate(prefab);
        CountDisplayNotification n = t.GetComponent<CountDisplayNotification>();
        t.SetParent(this.transform, false);

        n.SetDisplayedCount(move);
        n.NotificationFinished = () =>
        {
            notificationFinished = true;
        };

        if (move.Points == 0)
        {
            pegBoardController.ApplyZeroPointCount(move.Player, () =>
            {
                pegUpdateFinished = true;
            });
        }
        else
        {
            pegBoardController.BeginScoreUpdate(move.Player);
            pegBoardController.ApplyScoreUpdate(move.PreviousScore + move.Points, () =>
            {
                pegUpdateFinished = true;
                pegBoardController.EndScoreUpdate();
            });
        }
        while (!notificationFinished || !pegUpdateFinished)
        {
            yield return null;
        }

        CountNotificationFinished(move);
    }

    /// <summary>
    /// Builds the starter from board.TopCard only when none exists; otherwise it reactivates the
    /// hidden one.
    /// </summary>
    protected void ShowTopCard()
    {
        if (topCard == null)
        {
            CardController cc = CardFactory.controllerForCard(board.TopCard);
            cc.transform.SetParent(this.transform, false);
            cc.transform.position = topCardLocation.position;
            topCard = cc;
        }
        else
        {
            topCard.gameObject.SetActive(true);
        }
    }
    protected void HideTopCard()
    {
        if (topCard != null && topCard.gameObject.activeInHierarchy)
        {
            topCard.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Destroys the starter and nulls the field, so the next ShowTopCard builds it again from the
    /// board.
    /// </summary>
    protected void ClearTopCard()
    {
        if (topCard != null)
        {
            topCard.Destroy();
            topCard = null;
        }
    }
    private void ClearCrib()
    {
        if (cribController != null)
        {
            cribController.Clear();
        }
    }

    /// <summary>
    /// When the board reaches CountDone, the crib and starter are removed and the round summary
    /// opens before the move completes. Otherwise only the counted hand is cleared.
    /// </summary>
    private void CountNotificationFinished(Move move)
    {
        if (board.Stage == GameStage.CountDone)
        {
            ClearCrib();
            ClearTopCard();
            ShowRoundSummaryDialog();
            SignalMoveCompleted();
        }
        else
        {
            HandControllerForPlayerId(move.Player).Clear();
            SignalMoveCompleted();
        }
    }

    /// <summary>
    /// Empties every hand and the deck image, then opens the summary for the board. Closing the
    /// summary tells the delegate the round is done.
    /// </summary>
    protected void ShowRoundSummaryDialog()
    {
        HideDeckImage();
        for (int i = 0; i < handControllers.Length; ++i)
        {
            handControllers[i].Clear();
        }

        Transform dialogTransform = GameObject.Instantiate(roundSummaryDialogPrefab);
        RoundSummaryDialog dialog = dialogTransform.GetComponent<RoundSummaryDialog>();
        dialogTransform.SetParent(this.transform, false);
        dialog.ShowSummaryForBoard(board);

        dialog.DialogFinished += () =>
       {
           myDelegate.GameContainerRoundSummaryFinished();
       };
    }

    /// <summary>
    /// The move is read before the field is cleared, so the handler receives it and IsApplyingMove
    /// is already false when the handler runs. The player indicators are switched off as well.
    /// </summary>
    protected void SignalMoveCompleted()
    {
        Move moveApplied = moveBeingApplied;
        moveBeingApplied = null;
        ClearCurrentPlayer();

        // The handler is cleared before it runs, so a handler that calls ApplyMove keeps the new
        // handler that call stores.
        if (moveCompletionHandler != null)
        {
            Action<Move> handler = moveCompletionHandler;
            moveCompletionHandler = null;
            handler(moveApplied);
        }
    }
    /// <summary>
    /// Children are gathered into a list first and then destroyed, so the transform's child list is
    /// not enumerated while objects are removed. The scene panels are then hidden.
    /// </summary>
    public void ClearBoard()
    {
        List<GameObject> removeObjs = new List<GameObject>();
        foreach (Transform child in transform)
        {
            removeObjs.Add(child.gameObject);
        }
        removeObjs.ForEach((child) =>
        {
            Destroy(child);
        });

        HidePegBoard();
        HidePlayScoreIndicator();
        HidePlayArea();
        HideDeckImage();
    }

    /// <summary>
    /// Counts a new session, clears the table and rebuilds it from the board: unplayed hand cards,
    /// starter, crib cards during Discard, and played cards in the play area. It then sets up the
    /// view for the current stage. The local player's face-down cards are flipped here based on
    /// Configuration.PlayerId.
    /// </summary>
    public virtual void LoadBoard(GameBoard board)
    {
        this.board = board;
        board.SessionCount++;

        ClearBoard();

        for (int i = 0; i < this.board.Configuration.PlayerCount; ++i)
        {
            CardCollection hand = this.board.PlayerHands[i];
            foreach (PlayingCard card in hand)
            {
                // Played cards are skipped here, because they are rebuilt from DiscardPile below.
                if (card.Played)
                {
                    continue;
                }

                CardController cc = CardFactory.controllerForCard(card);
                cc.transform.SetParent(this.transform, false);
                HandControllerForPlayerId(i).Add(cc);
                if ((card.CurrentState == CardState.FaceDown) &&
                (i == board.Configuration.PlayerId))
                {
                    cc.Flip();
                }
            }
            HandControllerForPlayerId(i).RearrangeCards();
        }

        if (this.board.TopCard != null)
        {
            ShowDeckImage();
            ShowTopCard();
        }

        // Crib cards are rebuilt only during Discard; later stages show the crib token instead.
        if (this.board.CribCards.Count > 0 && this.board.Stage == GameStage.Discard)
        {
            foreach (PlayingCard card in this.board.CribCards)
            {
                CardController cc = CardFactory.controllerForCard(card);
                cc.transform.SetParent(this.transform, false);
                cribController.Add(cc);
            }

            cribController.RearrangeCards();
        }

        if (this.board.DiscardPile.Count > 0)
        {
            foreach (PlayingCard card in this.board.DiscardPile)
            {
                CardController cc = CardFactory.controllerForCard(card);
                cc.transform.SetParent(this.transform, false);
                cardPlayController.Add(cc);
            }

            cardPlayController.RearrangeCards();
        }

        // The initial cut has no peg board yet, so it starts its own coroutine; every other stage
        // shows the pegs first.
        if (board.Stage == GameStage.InitialCut)
        {
            StartCoroutine(StartInitialCutPhase());
        }
        else
        {
            DisplayPegBoard();

            if (board.Stage == GameStage.Discard)
            {
                PresentCribImage();
            }
            else if (board.Stage == GameStage.PlayCards || board.Stage == GameStage.NoMoves)
            {
                ShowCribToken();
            }
            else if (board.Stage == GameStage.CountCards)
            {
                ShowCribToken();
            }
            else if (board.Stage == GameStage.CountCrib)
            {
                ShowCribToken();
            }
            else if (board.Stage == GameStage.CountDone)
            {
                ClearTopCard();
                ShowRoundSummaryDialog();
            }
            else if (board.Stage == GameStage.GameOver)
            {
                HandleGameOver();
            }
        }
    }

    /// <summary>
    /// Moves the crib token straight to the crib owner's side, without animation.
    /// </summary>
    protected void ShowCribToken()
    {
        if (cribController != null)
        {
            cribController.gameObject.SetActive(true);
            cribController.MoveToPlayer(CribLocationsForPlayerId(board.CribPlayer));
        }
    }

    /// <summary>
    /// Spreads the deck in a row across 80% of the width, starting at −40%. For example, with width
    /// 1000 and 52 cards, x starts at −400 and steps about 15.38, ending near 384.6. Delays count
    /// down from 1.3 s to 0.025 s, so the rightmost card lands first. Cut selection is enabled only
    /// on the local player's turn.
    /// </summary>
    private IEnumerator StartInitialCutPhase()
    {
        RectTransform thisTransform = this.transform as RectTransform;

        Vector3 startPosition = new Vector3(-(4 * thisTransform.rect.width) / 10, cutCardStartPosition.localPosition.y);
        float spacing = (thisTransform.rect.width * 0.8f) / board.GameDeck.Count;

        initialCutCards = new List<CardController>();
        int i = board.GameDeck.Count;

        foreach (PlayingCard card in board.GameDeck)
        {
            CardController cc = CardFactory.controllerForCard(card);
            cc.transform.SetParent(this.transform, false);
            cc.transform.localPosition = cutCardStartPosition.localPosition;
            Hashtable ht = new Hashtable();
            ht.Add("delay", 0.025f * i);
            ht.Add("position", startPosition);
            ht.Add("time", 0.25f);
            ht.Add("islocal", true);
            iTween.MoveTo(cc.gameObject, ht);
            // Each later card is brought to the front, so the row overlaps from left to right.
            cc.BringToFront();

            initialCutCards.Add(cc);
            startPosition.x += spacing;
            --i;
        }
        yield return null;

        // Removes any handler the cards had, so they cannot be tapped until EnableInitialCutMove
        // wires them.
        foreach (CardController cc in initialCutCards)
        {
            cc.CardSelected = null;
        }

        SoundManager.PlaySound("dealInitial");

        if (board.IsMyTurn)
        {
            EnableInitialCutMove();
        }
    }

    /// <summary>
    /// Does nothing while the instructions exist, so repeated calls from the input setter do not
    /// wire the cards again or duplicate the prompt.
    /// </summary>
    private void EnableInitialCutMove()
    {
        if (cutInstructions == null)
        {
            foreach (CardController cc in initialCutCards)
            {
                cc.HilightOnHover = true;
                cc.CardSelected = HandleCutMove;
            }

            cutInstructions = (Instantiate(initialCutInstructionsPrefab) as RectTransform);
            cutInstructions.SetParent(this.transform, false);
            cutInstructions.gameObject.SetActive(false);
            cutInstructions.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Disables every cut card, so only one cut is sent. It then sends the cut and removes the
    /// prompt, resetting the field so the cut can be enabled again.
    /// </summary>
    private void HandleCutMove(CardController cc)
    {
        foreach (CardController c in initialCutCards)
        {
            c.CardSelected = null;
            c.HilightOnHover = false;
        }

        CutMove move = new CutMove();
        move.Card = cc.Card;
        MakeMove(move);

        DestroyObject(cutInstructions.gameObject);
        cutInstructions = null;
    }

    /// <summary>
    /// The screen point is projected at a depth of minus the camera's z, which reaches the z = 0
    /// plane for a camera on the negative z axis. The first hit collider tagged "Card" wins.
    /// </summary>
    private CardController CardControllerAtLocation(Vector2 location)
    {
        Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(location.x, location.y, -Camera.main.transform.position.z));
        Debug.Log("p: " + p + "; ncp: " + Camera.main.nearClipPlane + "; z:" + Camera.main.transform.position.z);
        Collider2D[] hitColliders = Physics2D.OverlapPointAll(p);
        CardController findCard = null;
        foreach (Collider2D col in hitColliders)
        {
            if (col && col.tag == "Card")
            {
                CardController cc = col.GetComponent<CardController>();
                if (findCard == null)
                {
                    findCard = cc;
                }
            }
        }

        return findCard;
    }

    /// <summary>
    /// Returns null when the hit card is not in the current player's hand.
    /// </summary>
    private CardController CardControllerInPlayerHandAtLocation(Vector2 location)
    {
        CardController findCard = CardControllerAtLocation(location);
        if (!HandControllerForPlayerId(board.CurrentPlayer).Contains(findCard))
        {
            findCard = null;
        }

        return findCard;
    }

    /// <summary>
    /// Returning from a pause counts as a new session, as LoadBoard does.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (board != null)
            {
                board.SessionCount++;
            }
        }
    }

    /// <summary>
    /// Adds frame time to the board's play time while the game is running. Once, three seconds
    /// after input is enabled, it shows the hint. The notification appears only if the hint has a
    /// reason, but the hinted card is always highlighted.
    /// </summary>
    void Update()
    {
        if (board == null)
        {
            return;
        }

        if (board.IsGameOver == false)
        {
            board.ElapsedTime += Time.deltaTime;
            if (hintNotification == null && userInputEnabled && board.Hint != null && haveShownHint == false)
            {
                float userInputElapseTime = Time.time - userInputEnabledTimeStamp;
                if (userInputElapseTime > 3.0f)
                {
                    if (board.Hint.Reason != null)
                    {
                        RectTransform hintTransform = Instantiate(hintNotificationPrefab) as RectTransform;
                        hintTransform.SetParent(this.transform, false);
                        hintNotification = hintTransform.GetComponent<HintNotification>();
                        hintNotification.hint = board.Hint;
                    }

                    //find card in hand and show hint
                    foreach (CardController cc in HandControllerForPlayerId(board.CurrentPlayer).cards)
                    {
                        // The hint's move is treated as a CardMove, and its card is matched by
                        // reference against the hand.
                        if (cc.Card == (board.Hint.Move as CardMove).Card)
                        {
                            cc.HilightForHint();
                            break;
                        }
                    }
                    haveShownHint = true;
                }
            }
        }
    }

    /// <summary>
    /// A tap toggles a card between the hand and the discard dialog, which holds at most two cards.
    /// Taps during a drag are ignored, because OnEndDrag handles that card.
    /// </summary>
    private void DiscardCardSelected(CardController cc)
    {
        if (discardDialogController == null)
        {
            return;
        }

        if (cc == null)
        {
            return;
        }

        if (cc.isDragging)
        {
            //Ignore this if we are dragging
            return;
        }

        cc.isHovering = false;

        if (IsCardDiscarded(cc))
        {
            UnDiscardCard(cc);
        }
        else if (discardDialogController.Count < 2 && !discardDialogController.Contains(cc))
        {
            DiscardCard(cc);
        }
    }


    private bool IsCardDiscarded(CardController cc)
    {
        if (discardDialogController == null)
        {
            return false;
        }
        if (cc == null)
        {
            return false;
        }
        return discardDialogController.Contains(cc);
    }

    /// <summary>
    /// A slot of −1 is the tap path: the card goes to the next free dialog place. A slot of 0 or 1
    /// is a drop. A hand card dropped on a full slot swaps with it: if C at index 2 of
    /// [A,B,C,D,E,F] lands on slot 0 holding X, the hand becomes [A,B,X,D,E,F]. A discarded card
    /// dropped on its own slot is re-laid out; dropped on the other slot, the two cards change
    /// places.
    /// </summary>
    private void DiscardCard(CardController cc, int slotId = -1)
    {
        if (discardDialogController == null)
        {
            return;
        }

        if (cc == null)
        {
            return;
        }

        cc.BringToFront();

        if (slotId == -1)
        {
            HandControllerForPlayerId(board.CurrentPlayer).Remove(cc);
            discardDialogController.Add(cc);
            HandControllerForPlayerId(board.CurrentPlayer).RearrangeCards(0.25f);
        }
        else
        {
            if (!IsCardDiscarded(cc))
            {
                if (discardDialogController.CardControllers[slotId] != null)
                {
                    //currently the old card moves to the new card's previous position
                    CardController oldCardController = discardDialogController.CardControllers[slotId];

                    // Read before C is removed from the hand, so the displaced card takes C's
                    // former index.
                    int targetIndex = HandControllerForPlayerId(board.CurrentPlayer).cards.IndexOf(cc);

                    discardDialogController.Remove(oldCardController);
                    HandControllerForPlayerId(board.CurrentPlayer).InsertInPlace(oldCardController, targetIndex, 0.5f);
                    oldCardController.HilightOnHover = true;

                }
                HandControllerForPlayerId(board.CurrentPlayer).Remove(cc);
                discardDialogController.AddInSlot(cc, slotId, 0);
                HandControllerForPlayerId(board.CurrentPlayer).RearrangeCards(0.5f);


            }
            else if (cc == discardDialogController.CardControllers[slotId])
            {
                discardDialogController.Rearrange();

            }
            else
            {
                //Both cards already discarded, just reverse them
                CardController card0 = discardDialogController.CardControllers[0];
                CardController card1 = discardDialogController.CardControllers[1];
                if (card0 != null)
                {
                    discardDialogController.Remove(card0);
                }
                if (card1 != null)
                {
                    discardDialogController.Remove(card1);
                }

                if (card0 != null)
                {
                    discardDialogController.AddInSlot(card0, 1, 0);
                }
                if (card1 != null)
                {
                    discardDialogController.AddInSlot(card1, 0, 0);
                }
            }
        }

        discardDialogController.ClearHilightsForSlots();
        cc.PlayMoveSound();
    }

    /// <summary>
    /// Removes the card from the dialog. A dragged card is placed by its rectangle, or at an index
    /// when one is given. A tapped card is inserted at the index if it lies in 0..Count, and is
    /// appended otherwise.
    /// </summary>
    private void UnDiscardCard(CardController cc, int index = -1)
    {

        discardDialogController.Remove(cc);

        if (cc.isDragging)
        {

            Rect ccRect = GetRectInLocalCoords(cc.transform);

            if (index == -1)
            {
                HandControllerForPlayerId(board.CurrentPlayer).AddCard(cc, ccRect);
            }
            else
            {
                HandControllerForPlayerId(board.CurrentPlayer).Add(cc, index);
            }
        }
        else
        {
            HandController controller = HandControllerForPlayerId(board.CurrentPlayer);
            if (index >= 0 && index <= controller.cards.Count)
            {
                controller.InsertInPlace(cc, index, 0.5f);
            }
            else
            {
                controller.AddInPlace(cc, 0.5f);
            }
        }
        cc.HilightOnHover = true;
        cc.PlayMoveSound();
    }

    /// <summary>
    /// The notification is parented to this object's parent, so ClearBoard, which destroys only
    /// this transform's children, leaves it in place. Returns component T from the same instance.
    /// </summary>
    private T ShowNotification<T>(Transform prefab, NotificationFinishedHandler handler) where T : Component
    {
        RectTransform notificationTransform = Instantiate(prefab) as RectTransform;
        NotificationController controller = notificationTransform.GetComponent<NotificationController>();
        notificationTransform.SetParent(this.transform.parent, false);
        controller.NotificationFinished += handler;
        return notificationTransform.GetComponent<T>();
    }

    /// <summary>
    /// Ends the board, prepares an interstitial ad, dismisses the challenges dialog and then shows
    /// the game-over screen. Closing that screen exits through the delegate.
    /// </summary>
    public virtual void HandleGameOver()
    {
        board.EndGame();

        AdManager.PrepareInterstitial();
        ChallengesDialog.ForceDismiss(() =>
        {
            GameOverController.Show(board, () =>
            {
                myDelegate.GameContainerExitGame();
            });
        });
    }

    /// <summary>
    /// Where the dragged card would land if released now; OnDrag updates it and OnEndDrag acts on
    /// it.
    /// </summary>
    enum DropLocation
    {
        None,
        Hand,
        Discard1,
        Discard2,
        Play
    }

    private CardController draggingCard;
    private Vector3 draggingCardStartPosition;
    /// <summary>
    /// Pointer position in this transform's local space at the last drag event, used to compute
    /// each step.
    /// </summary>
    private Vector2 draggingLastPointerPosition;
    private DropLocation draggingDropLocation;

    /// <summary>
    /// Starts a drag only while input is enabled, during PlayCards or Discard, and only for a card
    /// in the local hand or in the discard dialog. A card taken from the dialog is reparented here
    /// and scaled to the hand's size so it moves in the same space as PointerPosition.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (board == null)
        {
            // not sure why, but this happens
            return;
        }
        if (!UserInputEnabled)
        {
            return;
        }

        if (board.Stage != GameStage.PlayCards && board.Stage != GameStage.Discard)
        {
            return;
        }

        draggingCard = null;
        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            draggingCard = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<CardController>();
        }

        if (draggingCard != null && !IsCardDiscarded(draggingCard) && !handControllers[0].Contains(draggingCard))
        {
            draggingCard = null;
        }

        if (draggingCard != null)
        {
            if (IsCardDiscarded(draggingCard))
            {
                draggingCard.transform.SetParent(this.transform);
                draggingCard.SetScale(handControllers[0].cardScale);
            }

            draggingCard.isDragging = true;
            draggingCardStartPosition = draggingCard.transform.localPosition;
            // Moves the card to the last sibling so it draws above everything else while dragged.
            draggingCard.transform.SetAsLastSibling();
            draggingLastPointerPosition = PointerPosition(eventData);
            draggingDropLocation = DropLocation.None;
            Debug.Log("OnBeginDrag: " + draggingCardStartPosition);
        }
    }

    /// <summary>
    /// Moves the card by the pointer's change rather than to the pointer itself, so the grab offset
    /// stays. For example, a pointer move from (10, 20) to (25, 15) shifts the card by (15, −5).
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (draggingCard == null)
        {
            return;
        }

        if (board.Stage != GameStage.PlayCards && board.Stage != GameStage.Discard)
        {
            return;
        }

        Vector2 pointerPosition = PointerPosition(eventData);
        Vector3 ccPosition = draggingCard.transform.localPosition;
        Vector2 delta = pointerPosition - draggingLastPointerPosition;

        ccPosition.x += delta.x;
        ccPosition.y += delta.y;

        draggingCard.transform.localPosition = ccPosition;
        draggingLastPointerPosition = pointerPosition;


        if (board.Stage == GameStage.Discard)
        {
            HandleDiscardDrag();
        }
        else if (board.Stage == GameStage.PlayCards)
        {
            HandlePlayCardsDrag();
        }
    }

    /// <summary>
    /// Picks the target with the strictly largest overlap; a zero area counts as no overlap. For
    /// example, hand 300 and slot 0 500 gives Discard1. Hand 400 and slot 0 400 is a tie, which
    /// gives None and clears the highlights.
    /// </summary>
    private void HandleDiscardDrag()
    {

        Rect ccRect = GetRectInLocalCoords(draggingCard.transform);

        // Each area is the overlap of the card with the hand or a drop location.
        float handOverlapArea = Intersection(ccRect, handControllers[0].transform).Area();
        float discardOverlapArea1 = Intersection(ccRect, discardDialogController.dropLocations[0].transform).Area();
        float discardOverlapArea2 = Intersection(ccRect, discardDialogController.dropLocations[1].transform).Area();

        bool locationFound = false;
        // order here determines overlap resolution
        if (!locationFound && handOverlapArea > 0 && handOverlapArea > discardOverlapArea1 && handOverlapArea > discardOverlapArea2)
        {
            handControllers[0].OnCardDrag(draggingCard, ccRect, true);
            draggingDropLocation = DropLocation.Hand;
            locationFound = true;
        }

        if (!locationFound && discardOverlapArea1 > 0)
        {
            if (discardOverlapArea1 > handOverlapArea && discardOverlapArea1 > discardOverlapArea2)
            {
                draggingDropLocation = DropLocation.Discard1;
                locationFound = true;
                discardDialogController.ShowHilightForSlot(0);
                handControllers[0].OnCardDrag(draggingCard, ccRect, false);

            }
            else
            {
                discardDialogController.HideHilightForSlot(0);
            }
        }
        else
        {
            discardDialogController.HideHilightForSlot(0);
        }

        if (!locationFound && discardOverlapArea2 > 0)
        {
            if (discardOverlapArea2 > handOverlapArea && discardOverlapArea2 > discardOverlapArea1)
            {
                draggingDropLocation = DropLocation.Discard2;
                locationFound = true;
                discardDialogController.ShowHilightForSlot(1);
                handControllers[0].OnCardDrag(draggingCard, ccRect, false);

            }
            else
            {
                discardDialogController.HideHilightForSlot(1);
            }
        }
        else
        {
            discardDialogController.HideHilightForSlot(1);
        }

        if (!locationFound)
        {
            handControllers[0].OnCardDrag(draggingCard, ccRect, false);
            draggingDropLocation = DropLocation.None;
            discardDialogController.ClearHilightsForSlots();
        }
    }

    /// <summary>
    /// Any overlap with the hand wins over the play area. Only a card clear of the hand can target
    /// Play.
    /// </summary>
    private void HandlePlayCardsDrag()
    {

        Rect ccRect = GetRectInLocalCoords(draggingCard.transform);

        if (Intersects(ccRect, handControllers[0].transform))
        {
            handControllers[0].OnCardDrag(draggingCard, ccRect, true);
            draggingDropLocation = DropLocation.Hand;

            cardPlayController.ShowDropHilight(false);
        }
        else if (Intersects(ccRect, cardPlayController.transform))
        {
            handControllers[0].OnCardDrag(draggingCard, ccRect, false);
            draggingDropLocation = DropLocation.Play;

            cardPlayController.ShowDropHilight(true);
        }
        else
        {
            handControllers[0].OnCardDrag(draggingCard, ccRect, false);
            draggingDropLocation = DropLocation.None;

            cardPlayController.ShowDropHilight(false);
        }
    }

    /// <summary>
    /// Without a drop target, a discarded card returns to the hand: to the front if released left
    /// of this transform's origin (x &lt; 0), otherwise to the end. A drop on Play sends the move
    /// if the card is legal, and otherwise snaps the hand back. Hand-order changes are written back
    /// to the board through CardsRearranged.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("OnEndDrag: " + draggingDropLocation);
        if (draggingCard == null)
        {
            return;
        }

        switch (draggingDropLocation)
        {
            case DropLocation.None:
                // undo discard
                if (IsCardDiscarded(draggingCard))
                {
                    bool dropOnLeftSide = draggingCard.transform.localPosition.x < 0;
                    if (dropOnLeftSide)
                    {
                        UnDiscardCard(draggingCard, 0);
                    }
                    else
                    {
                        UnDiscardCard(draggingCard, handControllers[0].cards.Count);
                    }
                    CardsRearranged();
                }

                handControllers[0].RearrangeCards(0.25f);
                break;
            case DropLocation.Hand:

                if (IsCardDiscarded(draggingCard))
                {
                    UnDiscardCard(draggingCard);
                }
                else
                {
                    Rect ccRect = GetRectInLocalCoords(draggingCard.transform);
                    handControllers[0].OnCardDragEnded(draggingCard, ccRect);
                }

                CardsRearranged();

                break;
            case DropLocation.Discard1:
                DiscardCard(draggingCard, 0);
                break;
            case DropLocation.Discard2:
                DiscardCard(draggingCard, 1);
                break;
            case DropLocation.Play:
                CardMove move = board.GetMoveForCard(draggingCard.Card);
                if (move == null)
                {
                    handControllers[0].RearrangeCards(0.25f);
                }
                else
                {
                    MakeMove(move);
                }
                cardPlayController.ShowDropHilight(false);
                break;
        }

        // The drag state is reset on every path, so the next OnBeginDrag starts clean.
        draggingCard.isDragging = false;
        draggingCard = null;

    }


    /// <summary>
    /// Copies the on-screen order of the local hand into board.PlayerHands[0], and saves only if it
    /// changed. For example, board [A,B,C] with screen [B,A,C]: at i=0, B is found at index 1, so
    /// it is moved to index 0, giving [B,A,C]. The later cards already match, and the game is
    /// saved.
    /// </summary>
    private void CardsRearranged()
    {
        bool cardsChanged = false;
        for (int i = 0; i < handControllers[0].cards.Count; i++)
        {
            CardController cc = handControllers[0].cards[i];
            int idx = board.PlayerHands[0].IndexOfCard(cc.Card);
            if (idx != i)
            {
                board.PlayerHands[0].Remove(cc.Card);
                board.PlayerHands[0].Insert(i, cc.Card);
                cardsChanged = true;
            }
        }
        if (cardsChanged)
        {
            board.SaveGame();
        }
    }

    /// <summary>
    /// Converts the screen point into this RectTransform's local space using Camera.main.
    /// </summary>
    private Vector2 PointerPosition(PointerEventData eventData)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, Camera.main, out localPoint);

        return localPoint;
    }



    /// <summary>
    /// Returns the axis-aligned bounds of the four corners, so a card rotated 90° gives a box with
    /// width and height swapped. InverseTransformVector applies rotation and scale but not
    /// position. Every rect from here therefore has the same offset, and overlaps between them are
    /// unaffected.
    /// </summary>
    private Rect GetRectInLocalCoords(Transform t)
    {
        RectTransform rt = (RectTransform)t;
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        Rect r = new Rect();
        for (int i = 0; i < 4; i++)
        {
            corners[i] = transform.InverseTransformVector(corners[i]);
            if (i == 0)
            {
                r.xMin = corners[i].x;
                r.xMax = corners[i].x;
                r.yMin = corners[i].y;
                r.yMax = corners[i].y;
            }
            else
            {
                r.xMin = Mathf.Min(r.xMin, corners[i].x);
                r.xMax = Mathf.Max(r.xMax, corners[i].x);
                r.yMin = Mathf.Min(r.yMin, corners[i].y);
                r.yMax = Mathf.Max(r.yMax, corners[i].y);
            }
        }
        return r;
    }

    private bool Intersects(Transform t1, Transform t2)
    {
        RectTransform rt1 = (RectTransform)t1;
        Rect r1 = GetRectInLocalCoords(rt1);

        return Intersects(r1, t2);
    }

    /// <summary>
    /// Overlaps gives a yes/no answer for the play-cards drag, while Intersection below gives the
    /// overlap region whose area the discard drag compares.
    /// </summary>
    private bool Intersects(Rect r1, Transform t2)
    {
        RectTransform rt2 = (RectTransform)t2;
        Rect r2 = GetRectInLocalCoords(rt2);
        return r1.Overlaps(r2);
    }

    private Rect Intersection(Rect r1, Transform rt2)
    {
        Rect r2 = GetRectInLocalCoords(rt2);
        return r1.Intersection(r2);
    }

}
