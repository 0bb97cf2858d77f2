/*
 * Holds the whole state of one cribbage game and changes it one move at a time: callers build
 * moves with the Get* methods (cut, deal, discard, cut the deck, play a card, go or end of round,
 * count), then pass each one to ApplyMove. ApplyMove sends the move to the Apply* handler for its
 * type, tallies the user's score actions, works out a new Hint and increments MoveCounter. Scores,
 * stage, current player, hands, crib and discard pile are shared by all handlers, and AddPoints
 * does all the scoring; once a score reaches 121 the stage becomes GameOver, and UpdateStage
 * refuses any later stage change. A round runs in this order: Deal, Discard, CutDeck, PlayCards
 * (with NoMoves pauses closed by end-round moves), CountCards, CountCrib, CountDone, then
 * ClearCountMove rotates the crib and returns to CardDeal. Only [JsonProperty] members are
 * serialized; the other settings live in the properties dictionary, so they are saved with the
 * board.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

using CardLibrary;

namespace Cribbage {
    /// <summary>
    /// With opt-in serialization, only members marked [JsonProperty] are saved, so lastSavedDate is
    /// not written to JSON and every value kept in properties travels inside that one dictionary.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]

    public class GameBoard {

        /// <summary>
        /// Has no [JsonProperty], so under opt-in serialization it is not written to or read from
        /// JSON.
        /// </summary>
        public DateTime lastSavedDate;
        [JsonProperty]
        protected GameConfiguration configuration;

        /// <summary>
        /// Only UpdateStage changes this field, except for EndGame and GetGoldenHandFirstDeal,
        /// which write it directly.
        /// </summary>
        [JsonProperty]
        private GameStage stage;
        [JsonProperty]
        protected List<CutMove> initialCutMoves;
        /// <summary>
        /// Starts at -1 for every player. AddPoints copies the current score here before adding to
        /// it, or writes current minus one when a count scores zero.
        /// </summary>
        [JsonProperty]
        protected List<int> previousScores;
        [JsonProperty]
        protected List<int> currentScores;
        [JsonProperty]
        protected List<PlayerState> playerStates;
        /// <summary>
        /// Running pegging total for the current round, from 0 to 31. Face cards add 10 to it.
        /// </summary>
        [JsonProperty]
        protected int currentTotal;
        [JsonProperty]
        protected CardCollection gameDeck;
        [JsonProperty]
        private int currentPlayer;
        /// <summary>
        /// Index of the player who owns the crib this hand. It is -1 until the initial cut has been
        /// decided.
        /// </summary>
        [JsonProperty]
        protected int cribPlayer;
        [JsonProperty]
        protected List<CardCollection> playerHands;
        [JsonProperty]
        protected CardCollection cribCards;
        [JsonProperty]
        protected CardCollection discardPile;
        [JsonProperty]
        protected PlayingCard topCard;
        [JsonProperty]
        protected CountMove countMove;
        [JsonProperty]
        protected bool flawlessGame;
        [JsonProperty]
        protected bool isForfeit;
        [JsonProperty]
        protected int winner;
        [JsonProperty]
        protected CardCollection bestHand;
        [JsonProperty]
        protected PlayingCard bestHandTopCard;
        /// <summary>
        /// Starts at -1, so the first hand counted in a single-player game always replaces it, even
        /// when that hand scores 0.
        /// </summary>
        [JsonProperty]
        protected int bestHandScore;
        [JsonProperty]
        protected int currentRound;
        [JsonProperty]
        protected List<ScoredMove> playMoves;
        [JsonProperty]
        protected List<CountMove> countMoves;
        [JsonProperty]
        protected List<int> totalHandScores;
        [JsonProperty]
        protected List<int> totalCribScores;
        [JsonProperty]
        protected List<int> totalPlayScores;

        [JsonProperty]
        protected ComputerPlayer computerPlayer;

        /// <summary>
        /// Holds the ad hoc values read by the Hint, Identifier, MoveCounter, IsCloudGame, IsDirty,
        /// DealerId and golden-hand properties. Because the dictionary itself is serialized, these
        /// values survive a save and load.
        /// </summary>
        [JsonProperty]
        protected Dictionary<string, object> properties;

        [JsonConstructor]
        protected GameBoard() {
            // Json.NET calls this constructor and then fills the fields from JSON. Only the
            // dictionary is created here, so a board built this way has only the keys that were
            // saved.
            properties = new Dictionary<string, object>();
        }

        public GameBoard(GameConfiguration config) : this() {
            // Builds the identifier from four random integers joined by dashes.
            // UnityEngine.Random.value lies in [0,1], so each part is between 0 and int.MaxValue.
            properties["id"] = String.Format("{0}-{1}-{2}-{3}",
                (int)(UnityEngine.Random.value * int.MaxValue),
                (int)(UnityEngine.Random.value * int.MaxValue),
                (int)(UnityEngine.Random.value * int.MaxValue),
                (int)(UnityEngine.Random.value * int.MaxValue)
            );

            // These four keys must be set before anything reads them, because their getters cast
            // properties[...] directly and would throw on a missing key.
            Hint = null;
            IsCloudGame = false;
            IsDirty = false;
            MoveCounter = 0;
            configuration = config;
            previousScores = new List<int>();
            currentScores = new List<int>();
            playerStates = new List<PlayerState>();
            playerHands = new List<CardCollection>();
            playMoves = new List<ScoredMove>();
            countMoves = new List<CountMove>();
            totalHandScores = new List<int>();
            totalCribScores = new List<int>();
            totalPlayScores = new List<int>();
            bestHand = CardCollection.Get();
            bestHandTopCard = null;
            bestHandScore = -1;
            // Every per-player list gets exactly PlayerCount entries here. All later code indexes
            // these lists by player id.
            for (int i = 0; i < config.PlayerCount; i++) {
                previousScores.Add(-1);
                currentScores.Add(0);
                playerStates.Add(PlayerState.Playing);
                playerHands.Add(CardCollection.Get());
                totalHandScores.Add(0);
                totalCribScores.Add(0);
                totalPlayScores.Add(0);
            }
            stage = GameStage.Initial;
            currentTotal = 0;
            currentPlayer = 0;
            currentRound = 0;
            // Stays -1 until ApplyCutMove chooses a player or a deal move sets it.
            cribPlayer = -1;
            flawlessGame = true;
            isForfeit = false;
            // Starts with a freshly built, shuffled cribbage deck. ApplyDealMove later replaces it
            // with the deck carried by each deal move.
            gameDeck = Deck.DeckFromType(DeckType.Cribbage);
            gameDeck.Shuffle();
            cribCards = CardCollection.Get();
            discardPile = CardCollection.Get();
            initialCutMoves = new List<CutMove>();
            countMove = null;
            topCard = null;
        }

        public ComputerPlayer ComputerPlayer {
            get {
                return computerPlayer;
            }

            set {
                computerPlayer = value;
            }
        }

        public GameConfiguration Configuration {
            get {
                return configuration;
            }

            set {
                configuration = value;
            }
        }

        public GameStage Stage {
            get {
                return stage;
            }
        }

        public List<CutMove> InitialCutMoves {
            get {
                return initialCutMoves;
            }
            set {
                initialCutMoves = value;
            }
        }

        public List<int> PreviousScores {
            get {
                return previousScores;
            }
            set {
                previousScores = value;
            }
        }

        public List<int> CurrentScores {
            get {
                return currentScores;
            }
            set {
                currentScores = value;
            }
        }

        public List<int> TotalHandScores {
            get {
                return totalHandScores;
            }
            set {
                totalHandScores = value;
            }
        }

        public List<int> TotalCribScores {
            get {
                return totalCribScores;
            }
            set {
                totalCribScores = value;
            }
        }

        public List<int> TotalPlayScores {
            get {
                return totalPlayScores;
            }
            set {
                totalPlayScores = value;
            }
        }

        public List<PlayerState> PlayerStates {
            get {
                return playerStates;
            }
            set {
                playerStates = value;
            }
        }

        public int CurrentTotal {
            get { return currentTotal; }
            set { currentTotal = value; }
        }

        public CardCollection GameDeck {
            get {
                return gameDeck;
            }
            set {
                gameDeck = value;
            }
        }

        public int CurrentPlayer {
            get {
                return currentPlayer;
            }
        }

        public int CribPlayer {
            get {
                return cribPlayer;
            }
            set {
                cribPlayer = value;
            }
        }

        public List<CardCollection> PlayerHands {
            get {
                return playerHands;
            }
            set {
                playerHands = value;
            }
        }

        public List<ScoredMove> PlayMoves {
            get {
                return playMoves;
            }
            set {
                playMoves = value;
            }
        }

        public List<CountMove> CountMoves {
            get {
                return countMoves;
            }
            set {
                countMoves = value;
            }
        }

        public CardCollection CribCards {
            get {
                return cribCards;
            }
            set {
                cribCards = value;
            }
        }

        public CardCollection DiscardPile {
            get {
                return discardPile;
            }
            set {
                discardPile = value;
            }
        }

        public PlayingCard TopCard {
            get {
                return topCard;
            }
            set {
                topCard = value;
            }
        }

        public CountMove CountMove {
            get {
                return countMove;
            }
            set {
                countMove = value;
            }
        }

        public bool FlawlessGame {
            get {
                return flawlessGame;
            }
            set {
                flawlessGame = value;
            }
        }

        public bool IsForfeit {
            get {
                return isForfeit;
            }
            set {
                isForfeit = value;
            }
        }

        public int Winner {
            get {
                return winner;
            }
            set {
                winner = value;
            } 
        }

        public int CurrentRound {
            get {
                return currentRound;
            }
            set {
                currentRound = value;
            }
        }


        public bool HasPlayedCards(int playerId) {
            CardCollection hand = playerHands[playerId];
            foreach (PlayingCard card in hand) {
                if (card.Played) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the player type for currentPlayer, so currentPlayer must be a valid index into
        /// configuration.Players.
        /// </summary>
        public PlayerType CurrentType {
            get {
                return configuration.Players[currentPlayer].Type;
            }
        }

        public double Version {
            get {
                return configuration.Version;
            }
        }

        /// <summary>
        /// True when exactly PlayerCount - 1 players have called go, which leaves one player who
        /// may still play. Example with 2 players: one player in Go gives 1 == 1, so it is true.
        /// </summary>
        public bool HasGo {
            get {
                int goCount = 0;
                for (int i = 0; i < configuration.PlayerCount; i++) {
                    if (playerStates[i] == PlayerState.Go) {
                        goCount++;
                    }
                }
                return (goCount == configuration.PlayerCount - 1);
            }
        }

        /// <summary>
        /// Returns the highest-indexed player still in the Playing state, or 0 if no player is.
        /// When HasGo is true this is the one player who has not called go.
        /// </summary>
        public int GoPlayer {
            get {
                int result = 0;
                for (int i = 0; i < configuration.PlayerCount; i++) {
                    if (playerStates[i] == PlayerState.Playing) {
                        result = i;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Scans every card of every hand and is false if any card is unplayed. Empty hands count
        /// as all played.
        /// </summary>
        public bool AllCardsPlayed {
            get {
                bool result = true;
                for (int j = 0; j < configuration.PlayerCount; j++) {
                    for (int i = 0; i < playerHands[j].Count; i++) {
                        PlayingCard card = playerHands[j][i];
                        if (!card.Played) {
                            result = false;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// A forfeit ends the game at once. Otherwise the game is over when any player's score slot
        /// is 121 or more.
        /// </summary>
        public bool IsGameOver {
            get {
                if (isForfeit) {
                    return true;
                }
                bool result = false;
                for (int i = 0; i < configuration.PlayerCount; i++) {
                    if (currentScores[i] >= 121) {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Uses the lowest score of all players, starting from 121. Example: scores 121 and 75 give
        /// a minimum of 75, which is below 91, so this is true, while IsDoubleSkunk (below 61) is
        /// false. A forfeit never counts as a skunk.
        /// </summary>
        public bool IsSkunk {
            get {
                if (IsForfeit) {
                    return false;
                }
                float minScore = 121;
                for (int i = 0; i < configuration.PlayerCount; i++) {
                    minScore = Mathf.Min(minScore, currentScores[i]);
                }
                return minScore < 91;
            }
        }

        public bool IsDoubleSkunk {
            get {
                if (IsForfeit) {
                    return false;
                }
                float minScore = 121;
                for (int i = 0; i < configuration.PlayerCount; i++) {
                    minScore = Mathf.Min(minScore, currentScores[i]);
                }
                return minScore < 61;
            }
        }

        /// <summary>
        /// Returns the index of the first player whose type is User, or -1 if no player is.
        /// </summary>
        public int MyPlayerId {
            get {
                for (int i = 0; i < configuration.Players.Count; i++) {
                    if (configuration.Players[i].Type == PlayerType.User) {
                        return i;
                    }
                }
                return -1;
            }
        }

        public bool IsMyTurn {
            get {
                return configuration.Players[currentPlayer].Type == PlayerType.User;
            }
        }

        public bool IsComputerTurn {
            get {
                return configuration.Players[currentPlayer].Type == PlayerType.AI;
            }
        }

        public bool IsRemoteUserTurn {
            get {
                return configuration.Players[currentPlayer].Type == PlayerType.Remote;
            }
        }

        /// <summary>
        /// True only while still in the Initial stage after every player has a recorded cut move.
        /// </summary>
        public bool IsRedealRequired {
            get {
                bool result = false;

                if (Stage == GameStage.Initial) {
                    if (InitialCutMoves.Count == configuration.PlayerCount) {
                        result = true;
                    }
                }

                return result;
            }
        }

        public bool iWon {
            get {
                bool result = false;
                if (IsGameOver) {
                    // Compares the winner index with the configured local player id, not with
                    // MyPlayerId.
                    result = GetWinner() == configuration.PlayerId;
                }
                return result;
            }
        }

        /// <summary>
        /// Shows the best four-card score the current player could keep. During Discard the count
        /// has no starter card. During PlayCards it includes topCard, but only until the player has
        /// played a card. In any other case the result is 0.
        /// </summary>
        public int BestPossibleHandCount {
            get {
                int bestCount = 0;

                CardCollection hand = playerHands[CurrentPlayer];

                if (stage == GameStage.Discard) {
                    bestCount = CountingUtilities.BestOfFourCount(hand, null);
                } else {
                    if (stage == GameStage.PlayCards) {
                        if (!HasPlayedCards(CurrentPlayer)) {
                            bestCount = CountingUtilities.BestOfFourCount(hand, topCard);
                        }
                    }
                }
                return bestCount;
            }
        }

        // Returns the hand with the highest score recorded during a game.
        public CardCollection BestHand {
            get {
                return bestHand;
            }
        }

        public PlayingCard BestHandTopCard {
            get {
                return bestHandTopCard;
            }
        }

        public int BestHandScore {
            get {
                return bestHandScore;
            }
        }

        public Hint Hint {
            get {
                // Casts the stored value directly, so the "hint" key must exist. The constructor
                // makes sure of that by setting Hint to null.
                return (Hint)properties["hint"];
            }

            set {
                properties["hint"] = value;
            }
        }

        /// <summary>
        /// Falls back to "0" when no "id" key exists, which happens for boards loaded from JSON
        /// that had no id saved.
        /// </summary>
        public string Identifier {
            get {
                if (properties.ContainsKey("id")) {
                    return (string)properties["id"];
                }
                else {
                    return "0";
                }
            }
        }

        public long MoveCounter {
            get {
                return (long)properties["moveCounter"];
            }

            set {
                properties["moveCounter"] = value;
            }
        }

        public bool IsCloudGame {
            get {
                return (bool)properties["isCloudGame"];
            }

            set {
                properties["isCloudGame"] = value;
            }
        }

        public bool IsDirty {
            get {
                return (bool)properties["isDirty"];
            }

            set {
                properties["isDirty"] = value;
            }
        }

        /// <summary>
        /// Convert.ToInt32 accepts the boxed value whether it is the int set here or the long that
        /// Json.NET produces when it reads an integer into an object value.
        /// </summary>
        public int DealerId {
            get {
                return Convert.ToInt32(properties["dealer"]);
            }
            set {
                properties["dealer"] = value;
            }
        }
	
        /// <summary>
        /// Created on first access with one empty ScoreActionStat for each ScoreAction enum value.
        /// It is stored in properties so the tallies persist with the board.
        /// </summary>
        public Dictionary<ScoreAction, ScoreActionStat> PlayerScoreActions {
            get {
                if (!properties.ContainsKey("playerScoreActions")) {
                    Dictionary<ScoreAction, ScoreActionStat> newStat = new Dictionary<ScoreAction, ScoreActionStat>();
                    ScoreAction[] actions = (ScoreAction[])Enum.GetValues(typeof(ScoreAction));
                    for (int i = 0; i < actions.Length; ++i) {
                        newStat[actions[i]] = new ScoreActionStat();
                    }
                    properties["playerScoreActions"] = newStat;
                }
                return (Dictionary<ScoreAction, ScoreActionStat>)properties["playerScoreActions"];
            }
        }

        /// <summary>
        /// Returns null for a missing key instead of throwing, so Statistics reads as null until
        /// CreateGameStatistics sets it.
        /// </summary>
        private object getPropertyValue(string propertyName) {
            if (properties.ContainsKey(propertyName)) {
                return properties[propertyName];
            }
            return null;
        }

        public GameOverStatistics Statistics {
            get {
                return (GameOverStatistics)getPropertyValue("gameStatistics");
            }

            set {
                properties["gameStatistics"] = value;
            }
        }

        /// <summary>
        /// TryGetValue leaves prop null when the key is missing, and Convert.ToBoolean(null)
        /// returns false, so unset flags read as false. IsFreePlay and IsFirstGame below work the
        /// same way.
        /// </summary>
        public bool IsPlayerHandGolden {
            get {
                object prop = null;
                properties.TryGetValue ("isGoldenHand", out prop);
                return Convert.ToBoolean (prop);
            }
            set {
                properties ["isGoldenHand"] = value;
            }
        }

        public bool IsFreePlay {
            get {
                object prop = null;
                properties.TryGetValue ("isFreePlay", out prop);
                return Convert.ToBoolean (prop);
            }
            set {
                properties ["isFreePlay"] = value;
            }
        }

        public bool IsFirstGame {
            get {
                object prop = null;
                properties.TryGetValue ("isFirstGame", out prop);
                return Convert.ToBoolean (prop);
            }
            set {
                properties ["isFirstGame"] = value;
            }
        }

        /// <summary>
        /// A preset starter card for the golden-hand flow. GetCutDeckMove uses it instead of
        /// dealing from the deck, and ApplyCutDeckMove clears it again.
        /// </summary>
        public PlayingCard GoldenHandTopCard {
            get {
                object prop = null;
                if (properties.TryGetValue ("goldenHandTopCard", out prop)) {
                    return (PlayingCard)prop;
                } else {
                    return null;
                }
            }
            set {
                properties ["goldenHandTopCard"] = value;
            }
        }

        /// <summary>
        /// Picks the board subclass that matches the configured game mode. Any other mode yields
        /// null, so callers must handle a null board.
        /// </summary>
        public static GameBoard BoardWithConfiguration(GameConfiguration config) {
            GameBoard result = null;
            switch (config.GameMode) {
                case GameMode.Classic:
                    result = new ClassicGameBoard(config);
                    break;
                case GameMode.Muggins:
                    result = new MugginsGameBoard(config);
                    break;
                case GameMode.Shotgun:
                    result = new ShotgunGameBoard(config);
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }

        #region instance methods

        /// <summary>
        /// Compares the move's player index with PlayerIndex.User rather than with MyPlayerId.
        /// </summary>
        public bool IsMyMove(Move move) {
            return move.Player == PlayerIndex.User;
        }

        public int GetPreviousScoreForPlayer(int player) {
            return previousScores[player];
        }

        public int GetCurrentScoreForPlayer(int player) {
            return currentScores[player];
        }

        public PlayerType TypeForPlayer(int playerId) {
            Player player = configuration.Players[playerId];
            return player.Type;
        }

        /// <summary>
        /// GameOver cannot be left once reached. This lets AddPoints end the game in the middle of
        /// a move without later stage changes in the same handler undoing it.
        /// </summary>
        public void UpdateStage(GameStage newStage) {
            if (stage != GameStage.GameOver) {
                stage = newStage;
            }
        }

        /// <summary>
        /// Sets the starter card and credits any points (2 for a Jack) to the crib player. It then
        /// resets the pegging total and opens play with the player after the crib player. It clears
        /// the golden top card so the next hand cuts from the deck again.
        /// </summary>
        private void ApplyCutDeckMove(CardMove move) {
            topCard = move.Card;
            move.Player = cribPlayer;
            AddPoints(move);
            currentTotal = 0;
            UpdateStage(GameStage.PlayCards);
            moveToNextPlayer(cribPlayer);
            GoldenHandTopCard = null;
        }

        protected CardMove GetCutDeckMove(PlayingCard card) {
            CardMove result = new CardMove();
            result.Type = MoveType.CutDeck;
            result.Player = cribPlayer;
            result.Card = card;

            // Rank 11 is the Jack. Turning it as the starter scores 2 for the dealer, recorded as
            // a Nob explanation so the score-action stats can count it.
            if (card.Rank == 11) {
                result.Points = 2;
                result.Reason = "Starter card is a Jack";
                ExplanationMove explanation = new ExplanationMove();
                explanation.Player = result.Player;
                explanation.Points = result.Points;
                explanation.Reason = result.Reason;
                explanation.scoreAction = ScoreAction.Nob;
                result.AddExplanation(explanation);
            }

            return result;
        }

        /// <summary>
        /// Takes the preset golden top card when there is one. Otherwise it deals the next card off
        /// gameDeck, which removes it from the deck.
        /// </summary>
        public virtual CardMove GetCutDeckMove() {
            PlayingCard card = GoldenHandTopCard;
            if (card == null) {
                card = gameDeck.DealCard();
            }
            return GetCutDeckMove(card);
        }

        /// <summary>
        /// Lists the current player's unplayed cards that keep the total at 31 or less, counting
        /// face cards as 10. Example: total 25 with 5, 7 and K in hand lets only the 5 be played
        /// (30), because 7 gives 32 and K gives 35.
        /// </summary>
        public List<Move> GetPossibleMoves() {
            List<Move> result = new List<Move>();
            for (int i = 0; i < playerHands[currentPlayer].Count; i++) {
                PlayingCard card = playerHands[currentPlayer][i];
                int rank = card.Rank;
                if (rank > 10) {
                    rank = 10;
                }
                if ((currentTotal + rank <= 31) && (!card.Played)) {
                    CardMove move = new CardMove();
                    move.Card = card;
                    move.Player = currentPlayer;
                    result.Add(move);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same 31-limit and unplayed test as GetPossibleMoves for a single card. It does
        /// not check that the card belongs to the current player or that it is their turn.
        /// </summary>
        public bool CanMakeMove(CardMove move) {
            int rank = move.Card.Rank;
            if (rank > 10) {
                rank = 10;
            }
            if ((currentTotal + rank <= 31) && (!move.Card.Played)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Advances around the table and calls itself again while it lands on a player who has
        /// called go, so it stops at the next player still in the Playing state.
        /// </summary>
        public void UpdateCurrentPlayer() {
            moveToNextPlayer();
            if (playerStates[currentPlayer] == PlayerState.Go) {
                UpdateCurrentPlayer();
            }
        }

        protected virtual Hint GetMoveHint() {
            return null;
        }

        /// <summary>
        /// Sends the move to its handler by Type. The "as" casts give null if a move's class does
        /// not match its Type. Accept moves change nothing. Score-action tallying runs after every
        /// type, because it filters by type itself.
        /// </summary>
        protected virtual void ApplyMoveInternal(Move move) {
            switch (move.Type) {
                case MoveType.Count:
                    ApplyCountMove(move as CountMove);
                    break;
                case MoveType.Go:
                    ApplyGoMove(move as GoMove);
                    break;
                case MoveType.CardPlay:
                    ApplyCardMove(move as CardMove);
                    break;
                case MoveType.EndRound:
                    ApplyEndRoundMove(move as EndRoundMove);
                    break;
                case MoveType.CutDeck:
                    ApplyCutDeckMove(move as CardMove);
                    break;
                case MoveType.Cut:
                    ApplyCutMove(move as CutMove);
                    break;
                case MoveType.Discard:
                    ApplyDiscard(move as DiscardMove);
                    break;
                case MoveType.Deal:
                    ApplyDealMove(move as DealMove);
                    break;
                case MoveType.GoldenHand:
                    ApplyGoldenHandMove(move as GoldenHandMove);
                    break;
                case MoveType.GoldenHandPlay:
                    ApplyGoldenHandPlayMove(move as GoldenHandPlayMove);
                    break;
                case MoveType.Accept:
                    break;
            }
            RecordPlayerScoreActions(move);
        }

        /// <summary>
        /// Only the user's card plays and counts are tallied. Each explanation on the move adds one
        /// to the hand, crib or play counter of its ScoreAction. A count move is a crib count or a
        /// hand count depending on isCrib.
        /// </summary>
        private void RecordPlayerScoreActions(Move move) {
            if (move.Player != PlayerIndex.User) {
                return;
            }

            if (move.Type != MoveType.CardPlay && move.Type != MoveType.Count) {
                return;
            }

            ScoredMove scoredMove = move as ScoredMove;

            bool isHand = false;
            bool isCrib = false;
            bool isPlay = false;

            if (move.Type == MoveType.CardPlay) {
                isPlay = true;
            } else if (move.Type == MoveType.Count) {
                CountMove countMove = move as CountMove;
                isCrib = countMove.isCrib;
                isHand = !countMove.isCrib;
            }

            for (int i = 0; i < scoredMove.Explanation.Count; ++i) {
                ExplanationMove explanation = scoredMove.Explanation[i] as ExplanationMove;
                ScoreActionStat stat = PlayerScoreActions[explanation.scoreAction];
                if (isHand) {
                    stat.handCount++;
                } else if (isCrib) {
                    stat.cribCount++;
                } else if (isPlay) {
                    stat.playCount++;
                }
            }
        }

        /// <summary>
        /// The hint is worked out after the move is applied, so it describes the new position.
        /// MoveCounter goes up by one for every applied move, including Accept moves.
        /// </summary>
        public void ApplyMove(Move move) {
            ApplyMoveInternal(move);
            Hint = GetMoveHint();

            MoveCounter = MoveCounter + 1;
        }

        /// <summary>
        /// Saves the stage, total and mover's state on the move, then moves the played cards from
        /// the discard pile into the move and empties the pile. The total goes back to 0 and every
        /// player is set back to Playing.
        /// </summary>
        private void ApplyEndRoundMove(EndRoundMove move) {
            playMoves.Add(move);
            move.PreviousStage = stage;
            move.PreviousTotal = currentTotal;
            move.PreviousState = playerStates[move.Player];
            move.Cards.Add(discardPile);
            currentTotal = 0;
            discardPile.RemoveAllCards();
            for (int i = 0; i < Configuration.PlayerCount; i++) {
                playerStates[i] = PlayerState.Playing;
            }
            // If every hand is empty, counting starts with the player after the crib player.
            // Otherwise play resumes after the mover, skipping players who have no legal card.
            // With the total back at 0, any unplayed card is legal, so the loop stops at the first
            // player who still holds cards.
            if (AllCardsPlayed) {
                UpdateStage(GameStage.CountCards);
                moveToNextPlayer(cribPlayer);
            } else {
                UpdateStage(GameStage.PlayCards);
                moveToNextPlayer(move.Player);
                while (GetPossibleMoves().Count == 0) {
                    moveToNextPlayer();
                }
            }
            // Points are added last, after the stage change. That way, if the go or last-card
            // point wins the game, GameOver is set last and stays.
            AddPoints(move);
        }

        /// <summary>
        /// Marks the mover as Go and passes the turn to the next player who has not called go. If
        /// that player can still play, the stage returns to PlayCards.
        /// </summary>
        private void ApplyGoMove(GoMove move) {
            playMoves.Add(move);
            move.PreviousStage = stage;
            move.PreviousTotal = currentTotal;
            move.PreviousState = playerStates[move.Player];
            playerStates[move.Player] = PlayerState.Go;
            SetCurrentPlayer(move.Player);
            UpdateCurrentPlayer();
            if (GetPossibleMoves().Count > 0) {
                UpdateStage(GameStage.PlayCards);
            }
            AddPoints(move);
        }

        /// <summary>
        /// Saves the stage, total and mover's state on the move before changing them. The card then
        /// goes onto the discard pile, and its value, capped at 10, is added to the total.
        /// </summary>
        private void ApplyCardMove(CardMove move) {
            playMoves.Add(move);
            move.PreviousStage = stage;
            move.PreviousTotal = currentTotal;
            move.PreviousState = playerStates[move.Player];
            discardPile.Add(move.Card);
            int rank = move.Card.Rank;
            if (rank > 10) {
                rank = 10;
            }
            // Points and Reason are cleared so that CountPlayMove below fills them from scratch
            // from the discard pile.
            move.Points = 0;
            move.Reason = string.Empty;
            currentTotal += rank;
            // Marks the hand's own card object as played, as well as the card carried by the move,
            // since the two can be separate instances with the same rank and suit.
            int index = playerHands[move.Player].IndexOfCard(move.Card);
            PlayingCard card = playerHands[move.Player][index];
            card.Played = true;
            move.Card.Played = true;
            // After an opponent has called go, the same player keeps playing. The round pauses as
            // NoMoves once they have no legal card left.
            if (HasGo) {
                if (GetPossibleMoves().Count == 0) {
                    UpdateStage(GameStage.NoMoves);
                }
            } else {
                int possibleMoveCount = GetPossibleMoves().Count;

                // Checks whether every other player has run out of cards. If so, and the current
                // player can still play, the turn stays with them.
                bool othersAllUsedCards = true;
                for (int p = 0; p < configuration.PlayerCount; ++p) {
                    if (p != currentPlayer) {
                        if (!HasPlayedAllCards(p)) {
                            othersAllUsedCards = false;
                            break;
                        }
                    }
                }

                // Otherwise, play pauses as NoMoves when all cards are out or the total is exactly
                // 31. In any other case the turn passes, and it also pauses if the next player has
                // no legal card.
                if (!othersAllUsedCards || possibleMoveCount == 0) {
                    if (AllCardsPlayed) {
                        UpdateStage(GameStage.NoMoves);
                    } else if (currentTotal == 31) {
                        UpdateStage(GameStage.NoMoves);
                    } else {
                        moveToNextPlayer();
                        if (GetPossibleMoves().Count == 0) {
                            UpdateStage(GameStage.NoMoves);
                        }
                    }
                }
                
            }

            CountingUtilities.CountPlayMove(move, discardPile);

            // For a hand holding more than four cards, once four of them have been played, the
            // rest are marked played and added to the crib. Example: a five-card hand with four
            // played sends its fifth card to cribCards.
            for (int i = 0; i < configuration.PlayerCount; i++) {
                if (playerHands[i].Count > 4) {
                    int playedCount = 0;
                    for (int j = 0; j < playerHands[i].Count; j++) {
                        card = playerHands[i][j];
                        if (card.Played) {
                            playedCount++;
                        }
                    }
                    if (playedCount == 4) {
                        for (int j = 0; j < playerHands[i].Count; j++) {
                            card = playerHands[i][j];
                            if (!card.Played) {
                                card.Played = true;
                                cribCards.Add(card);
                            }
                        }
                    }
                }
            }
            // Points are applied after the stage logic, so a winning peg leaves the stage at
            // GameOver even if NoMoves was set earlier in this method.
            AddPoints(move);
        }

        public CountMove CountCards() {
            return CountCards(CurrentPlayer, false);
        }

        /// <summary>
        /// During the CountCards stage this scores the given player's hand with the starter. In
        /// every other stage it ignores player and scores the crib for the crib player. On the
        /// computer's turn, CountMistakes is subtracted from the result. Points reach the score
        /// only when addPoints is true.
        /// </summary>
        public CountMove CountCards(int player, bool addPoints) {
            CountMove result = new CountMove();
            if (stage == GameStage.CountCards) {
                result.Player = player;
                CountingUtilities.CountHand(result, playerHands[player], topCard, result.Player == DealerId);
                if (IsComputerTurn) {
                    result.Points -= CountMistakes(result.Player);
                }
                if (addPoints) {
                    AddPoints(result);
                }
                if (result.Points == 1) {
                    result.Reason = result.Points.ToString() + " Point for the hand. Tap to continue.";
                }
                else {
                    result.Reason = result.Points.ToString() + "  Points for the hand. Tap to continue.";
                }
            } else {
                result.Player = cribPlayer;
                result.isCrib = true;
                CountingUtilities.CountCrib(result, cribCards, topCard, result.Player == DealerId);
                if (IsComputerTurn) {
                    result.Points -= CountMistakes(result.Player);
                }
                if (result.Points == 1) {
                    result.Reason = result.Points.ToString() + " Point for the crib. Tap to continue.";
                }
                else {
                    result.Reason = result.Points.ToString() + " Points for the crib. Tap to continue.";
                }

                if (addPoints) {
                    AddPoints(result);
                }
            }
            return result;
        }

        /// <summary>
        /// Swaps in the generated deck and hand for the move's player and keeps the old hand on the
        /// move. It stores the golden top card so the next GetCutDeckMove uses it as the starter.
        /// </summary>
        private void ApplyGoldenHandMove(GoldenHandMove move) {
            move.prevHand = playerHands [move.Player];
            currentPlayer = move.Player;
			gameDeck = move.newDeck;
			playerHands[move.Player] = move.newHand;
            GoldenHandTopCard = move.topCard;
            IsPlayerHandGolden = true;
        }

        /// <summary>
        /// Same swap as the golden-hand move but without a preset starter, because the starter has
        /// already been cut by the time this move is used.
        /// </summary>
        private void ApplyGoldenHandPlayMove(GoldenHandPlayMove move) {
            move.prevHand = playerHands [move.Player];
            currentPlayer = move.Player;
			gameDeck = move.newDeck;
			playerHands[move.Player] = move.newHand;
            IsPlayerHandGolden = true;
        }

        /// <summary>
        /// The base board counts no mistakes, so computer counts are exact. Subclasses can override
        /// this to make the computer miss points.
        /// </summary>
        public virtual int CountMistakes(int player) {
            return 0;
        }

        /// <summary>
        /// Goes through the standard scoring categories on a copy of the hand. For each combination
        /// it finds, it asks computerPlayer.GetMistake how many of those points to miss, passing
        /// the running mistake total, and adds up the answers. It needs a non-null computerPlayer
        /// whenever anything scores, and at least four cards.
        /// </summary>
        public int CountMistakesForHand(CardCollection hand) {
            CardCollection cards = hand.Copy();

            int mistakes = 0;

            // Check for jack same suit
            if (topCard != null) {
                // A Jack of the starter's suit (nobs) is worth 1, so it can cost at most 1 mistake
                // point.
                for (int i = 0; i < cards.Count; ++i) {
                    PlayingCard card = cards[i];
                    if (card.Rank == 11 && card.Suit == topCard.Suit) {
                        mistakes += computerPlayer.GetMistake(1, mistakes);
                    }
                }
            }

            // Checks for a flush in the first four cards. During the crib count only a five-card
            // flush, matching the starter, counts (5). In a hand, four matching cards count 4,
            // plus 1 more when the starter matches too.
            PlayingCard testCard = cards[0];
            PlayingCardSuit testSuit = testCard.Suit;
            for (int i = 1; i < 4; ++i) {
                testCard = cards[i];
                if (testCard.Suit != testSuit) {
                    break;
                } else if (i == 3) {
                    if (stage == GameStage.CountCrib) { // Check for crib counts
                        if (topCard != null && topCard.Suit == testSuit) { // crib flush
                            mistakes += computerPlayer.GetMistake(5, mistakes); // Missed crib flush = 5
                        }
                    } else { // Check for flush
                        mistakes += computerPlayer.GetMistake(4, mistakes); // Missed hand flush = 4
                        if (topCard != null && topCard.Suit == testSuit) {
                            mistakes += computerPlayer.GetMistake(1, mistakes); // Missed hand+start flush = 5
                        }
                    }
                }
            }

            // Include the top card
            if (topCard != null) {
                // The starter joins the copy so that pairs, runs and fifteens are counted over
                // five cards. The copy is then sorted by rank, and the caller's hand order is left
                // unchanged.
                cards.Add(topCard);
            }

            // sort the cards so we can easily count the runs and pairs
            cards.Sort(CardSort.RankSuit);

            // Check for pairs
            PlayingCard test = cards[0];
            // Walks the sorted ranks in groups of equal cards. Only groups of exactly two are
            // charged as a pair worth 2. Example: ranks 3,3,5,5,9 close the 3-group at the first 5
            // and the 5-group at the 9, giving two calls with 2.
            int duplicateCount = 1;
            int lastSeenRank = test.Rank;
            for (int i = 1; i < cards.Count; ++i) {
                test = cards[i];
                if (test.Rank == lastSeenRank) {
                    duplicateCount++;
                }
                if (test.Rank != lastSeenRank || i == cards.Count - 1) {
                    if (duplicateCount == 2) {
                        mistakes += computerPlayer.GetMistake(2, mistakes);
                    }
                    duplicateCount = 1;
                    lastSeenRank = test.Rank;
                }
            }

            // Check for runs
            test = cards[0];
            // Follows a run of consecutive ranks. Duplicates inside the run multiply its value,
            // and duplicates of the top rank are applied through runDuplicateCount at the end.
            // Example: 3,3,4,5,6 ends with runCount 4, runMultiplier 2 and runDuplicateCount 1, so
            // the run charged is worth 8.
            int lastRankInRun = test.Rank;
            int runDuplicateCount = 1; // card count for current run
            int runMultiplier = 1; // Can be 2 with both low and high duplicate card - 3334567
            int runCount = 1; // cards in current run
            for (int i = 1; i < cards.Count; ++i) {
                test = cards[i];
                if (test.Rank == lastRankInRun) {
                    runDuplicateCount++;
                } else if (test.Rank == lastRankInRun + 1) {
                    runMultiplier *= runDuplicateCount;
                    runCount++;
                    lastRankInRun = test.Rank;
                    runDuplicateCount = 1;
                } else {
                    // A rank gap ends the current run. Runs of three or more are charged before
                    // the counters start again from this card.
                    if (runCount >= 3) {
                        mistakes += computerPlayer.GetMistake(runCount * runMultiplier * runDuplicateCount, mistakes);
                    }
                    lastRankInRun = test.Rank;
                    runDuplicateCount = 1;
                    runCount = 1;
                    runMultiplier = 1;
                }
            }
            // A run that reaches the last card is never closed by a gap inside the loop, so it is
            // charged here.
            if (runCount >= 3) {
                mistakes += computerPlayer.GetMistake(runCount * runMultiplier * runDuplicateCount, mistakes);
            }

            // Check for fifteens
            int cardTotal = 0;
            // Checks the full five-card total first. Face cards count 10.
            for (int i = 0; i < cards.Count; ++i) {
                PlayingCard card = cards[i];
                if (card.Rank > 10) {
                    cardTotal += 10;
                } else {
                    cardTotal += card.Rank;
                }
            }

            if (cardTotal == 15) {
                mistakes += computerPlayer.GetMistake(2, mistakes);
            }
            
            // Leaves out one card at a time (index f) to test every four-card total. This loop
            // assumes five cards.
            for (int f = 0; f < 5; ++f) {
                cardTotal = 0;
                for (int i = 0; i < cards.Count; ++i) {
                    if (i != f) {
                        PlayingCard card = cards[i];
                        if (card.Rank > 10) {
                            cardTotal += 10;
                        } else {
                            cardTotal += card.Rank;
                        }
                    }
                }
                if (cardTotal == 15) {
                    mistakes += computerPlayer.GetMistake(2, mistakes);
                }
            }

            // Every pair (f, nf) is tested as a two-card fifteen, and the three cards left over
            // are tested as a three-card fifteen. Together with the loops above, this covers every
            // card combination that can make 15.
            for (int f = 0; f < 4; ++f) {
                for (int nf = f+1; nf < 5; ++nf) {
                    int fSubTotal = 0;
                    int nfSubTotal = 0;
                    for (int i = 0; i < cards.Count; ++i) {
                        PlayingCard card = cards[i];
                        if (i == f || i == nf) {
                            if (card.Rank > 10) {
                                fSubTotal += 10;
                            } else {
                                fSubTotal += card.Rank;
                            }
                        } else {
                            if (card.Rank > 10) {
                                nfSubTotal += 10;
                            } else {
                                nfSubTotal += card.Rank;
                            }    
                        }
                    }
                    if (fSubTotal == 15) {
                        mistakes += computerPlayer.GetMistake(2, mistakes);
                    }
                    if (nfSubTotal == 15) {
                        mistakes += computerPlayer.GetMistake(2, mistakes);
                    }
                }
            }

            return mistakes;
        }

        /// <summary>
        /// With four players, scores are kept per team: the player index is folded modulo 2 and
        /// only the first two slots are used. Example: player 3 scores into slot 1. If any scored
        /// slot has already reached 121, no points are added and the stage is forced to GameOver.
        /// </summary>
        protected void AddPoints(ScoredMove move) {
            int p = move.Player;
            bool skipPoints = false;
            int iterationCount = configuration.PlayerCount;
            if (iterationCount == 4) {
                iterationCount = 2;
                p = p % 2;
            }
            for (int i = 0; i < iterationCount; i++) {
                if (currentScores[i] >= 121) {
                    skipPoints = true;
                }
            }
            // The score before this move is recorded on the move before anything changes.
            move.PreviousScore = currentScores[p];
            // A zero-point count still moves previousScores to one below the current score.
            // Zero-point moves of any other type leave both lists unchanged.
            if (move.Points == 0) {
                if (move.Type == MoveType.Count) {
                    previousScores[p] = currentScores[p] - 1;
                }
            } else {
                if (!skipPoints) {
                    previousScores[p] = currentScores[p];
                    currentScores[p] += move.Points;
                    // Points are added to the game score and also to the hand, crib or play total.
                    // A count move goes to the crib or hand total depending on isCrib, and every
                    // other scored move counts as play.
                    if (move.Type == MoveType.Count) {
                        CountMove cm = move as CountMove;
                        if (cm.isCrib) {
                            totalCribScores[p] += move.Points;
                        }
                        else {
                            totalHandScores[p] += move.Points;
                        }
                    } else {
                        totalPlayScores[p] += move.Points;
                    }
                    // Scores are clamped at 121, which ends the game. Example: 118 plus 5 becomes
                    // 121, not 123, and the stage becomes GameOver.
                    if (currentScores[p] >= 121) {
                        currentScores[p] = 121;
                        skipPoints = true;
                    }
                }
            }
            if (skipPoints) {
                UpdateStage(GameStage.GameOver);
            }
        }

        /// <summary>
        /// Like AllCardsPlayed, but for one player. An empty hand counts as fully played.
        /// </summary>
        public bool HasPlayedAllCards(int player) {
            bool result = true;
            for (int j = 0; j < playerHands[player].Count; j++) {
                PlayingCard card = playerHands[player][j];
                if (!card.Played) {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// For a forfeit this returns the stored winner. Otherwise it returns the first player at
        /// 121 or more, and falls back to the stored winner (0 unless set) if nobody has reached
        /// 121.
        /// </summary>
        public int GetWinner() {
            int result = winner;
            if (!isForfeit) {
                for (int i = 0; i < configuration.PlayerCount; i++) {
                    if (currentScores[i] >= 121) {
                        result = i;
                        break;
                    }
                }
            }
            return result;
        }

        [JsonProperty]
        public float ElapsedTime;

        [JsonProperty]
        public int SessionCount;

        /// <summary>
        /// Reorders the current player's hand. The card is removed first, so index refers to a
        /// position in the hand without that card.
        /// </summary>
        public void MoveCard(PlayingCard card, int index) {
            playerHands[currentPlayer].Remove(card);
            playerHands[currentPlayer].Insert(index, card);
        }

        /// <summary>
        /// For a count the player entered by hand (not Autocount), the claimed points are checked
        /// against the true count. PointAdjustment records how far off the claim was. Counting too
        /// few is kept as claimed. Counting too many costs a 2-point penalty below the true count,
        /// but never takes the score below zero.
        /// </summary>
        protected virtual void ApplyCountMove(CountMove move) {
            countMoves.Add(move);

            if (!move.Autocount) {
                int actualCount = 0;
                if (!move.isCrib) {
                    actualCount = CountingUtilities.CountHand(null, PlayerHands[move.Player], topCard, move.Player == DealerId);
                } else {
                    actualCount = CountingUtilities.CountCrib(null, CribCards, topCard, move.Player == DealerId);
                }

                if (actualCount != move.Points) {
                    move.PointAdjustment = move.Points - actualCount;

                    // Example: claiming 10 when the true count is 1 gives an adjustment of 9, then
                    // points of 1 - 2 = -1, so the penalty is cut to 1 and points become 0.
                    if (actualCount < move.Points) {
                        move.Penalty = 2;
                        move.Points = actualCount - move.Penalty;
                        if (move.Points < 0) {
                            move.Penalty = Mathf.Abs(move.Points);
                            move.Points = 0;
                        }
                    }
                }
            }

            // Only in single-player games and only for the user: records the final, adjusted hand
            // count, and saves the highest-scoring non-crib hand and its starter. The hand's cards
            // are copied into the existing bestHand collection.
            if (configuration.Type == GameType.Single && TypeForPlayer(move.Player) == PlayerType.User) {
                StatisticsManager.RecordHandCount(configuration.GameMode, configuration.Difficulty, move.Points);

                if (!move.isCrib && move.Points > bestHandScore) {
                    bestHandScore = move.Points;
                    bestHand.RemoveAllCards();
                    bestHand.Add(playerHands[move.Player]);
                    bestHandTopCard = topCard;
                }
            }

            countMove = move;
            move.PreviousStage = stage;
            // AddPoints runs before CountMoveComplete. A winning count sets GameOver, and
            // UpdateStage then ignores the stage changes that follow.
            AddPoints(move);
            CountMoveComplete(move);
        }

        /// <summary>
        /// Hands are counted in seat order starting after the crib player, so the crib player
        /// counts last and then counts the crib without giving up the turn. Example with two
        /// players and player 0 holding the crib: player 1 counts, player 0 counts, the stage
        /// becomes CountCrib, player 0 counts the crib, and the stage becomes CountDone with player
        /// 1 to move.
        /// </summary>
        protected virtual void CountMoveComplete(CountMove move) {
            if (stage == GameStage.CountCrib) {
                UpdateStage(GameStage.CountDone);
                moveToNextPlayer();
            } else {
                if (currentPlayer != cribPlayer) {
                    moveToNextPlayer();
                }
                else {
                    UpdateStage(GameStage.CountCrib);
                }
            }
        }

        protected void moveToNextPlayer() {
            moveToNextPlayer(currentPlayer);
        }

        /// <summary>
        /// Wraps around the table. Example with three players: after player 2 comes player 0.
        /// </summary>
        protected void moveToNextPlayer(int playerId) {
            SetCurrentPlayer((playerId + 1) % configuration.PlayerCount);
        }

        protected void SetCurrentPlayer(int playerId) {
            currentPlayer = playerId;
        }

        private int nextCribPlayer() {
            return (cribPlayer + 1) % configuration.PlayerCount;
        }

        /// <summary>
        /// Ends the counting phase: it drops the last count, passes the crib to the next seat and
        /// waits for the next deal.
        /// </summary>
        public void ClearCountMove() {
            countMove = null;
            cribPlayer = nextCribPlayer();
            UpdateStage(GameStage.CardDeal);
        }

        /// <summary>
        /// Only cards currently in gameDeck are reset. Cards held in hands, the crib or the discard
        /// pile keep their Played flag.
        /// </summary>
        public void ClearCardsPlayed() {
            for (int i = 0; i < gameDeck.Count; i++) {
                PlayingCard card = gameDeck[i];
                card.Played = false;
            }
        }

        /// <summary>
        /// The second discarded card is optional. Once the crib holds four cards the stage moves to
        /// CutDeck with the crib player to act. Otherwise the next player discards.
        /// </summary>
        private void ApplyDiscard(DiscardMove move) {
            cribCards.Add(move.FirstCard);
            playerHands[move.Player].Remove(move.FirstCard);
            if (move.SecondCard != null) {
                cribCards.Add(move.SecondCard);
                playerHands[move.Player].Remove(move.SecondCard);
            }

            if (cribCards.Count == 4) {
                UpdateStage(GameStage.CutDeck);
                SetCurrentPlayer(cribPlayer);
            } else {
                moveToNextPlayer();
            }
        }

        /// <summary>
        /// With the forfeit flag set, IsGameOver is true, GetWinner returns this player, and
        /// neither skunk counts.
        /// </summary>
        public void ForfeitGameWithWinner(int player) {
            isForfeit = true;
            winner = player;
            UpdateStage(GameStage.GameOver);
        }

        /// <summary>
        /// Removes the cut card from the deck. If the exact card object is not in the deck, the
        /// deck card with the same rank and suit is found, and the move is updated to hold that
        /// card and its index.
        /// </summary>
        private void ApplyCutMove(CutMove move) {
            if (gameDeck.Contains(move.Card)) {
                gameDeck.Remove(move.Card);
            } else {
                for (int i = 0; i < gameDeck.Count; ++i) {
                    PlayingCard gameCard = gameDeck[i];
                    if (gameCard.Rank == move.Card.Rank && gameCard.Suit == move.Card.Suit) {
                        move.Card = gameCard;
                        move.Index = i;
                        gameDeck.Remove(gameCard);
                        break;
                    }
                }
            }
            initialCutMoves.Add(move);
            if (initialCutMoves.Count == configuration.PlayerCount) {
                // All players have cut the deck
                int lowRank = 0;
                // When every player has cut, the lowest rank takes the crib and acts first. Only a
                // strictly lower rank replaces the current choice, so on equal ranks the earlier
                // cut keeps the crib.
                int lowCount = 0;
                foreach (CutMove cutMove in initialCutMoves) {
                    if ((lowCount == 0) || (cutMove.Card.Rank < lowRank)) {
                        lowCount = 1;
                        lowRank = cutMove.Card.Rank;
                        cribPlayer = cutMove.Player;
                    } else if (cutMove.Card.Rank == lowRank) {
                        lowCount++;
                    }
                }
                SetCurrentPlayer(cribPlayer);
                UpdateStage(GameStage.CardDeal);
            } else {
                // Passes the cut to the next seat. There is no wraparound, but this branch only
                // runs while fewer than PlayerCount cuts exist.
                currentPlayer++;
            }
        }

        private bool IsCutMoveATie(CutMove move) {
            bool result = false;
            for (int i = 0; i < InitialCutMoves.Count; ++i) {
                CutMove testCutMove = InitialCutMoves[i];
                if (move.Card.Rank == testCutMove.Card.Rank) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps drawing random deck positions until the card's rank differs from every cut already
        /// made, so a random cut never ties. The card stays in the deck until ApplyCutMove takes it
        /// out.
        /// </summary>
        public CutMove GetRandomCutMove() {
            CutMove result = new CutMove();
            result.Player = currentPlayer;
            do {
                result.Index = UnityEngine.Random.Range(0, gameDeck.Count);
                result.Card = gameDeck[result.Index];
            }
            while (IsCutMoveATie(result));
            return result;
        }

        /// <summary>
        /// Picks uniformly among deck cards whose rank lies between minRank and maxRank, inclusive.
        /// There is no tie check. The range needs at least one matching card in the deck, because
        /// Random.Range's upper bound is exclusive and the pick indexes the pool.
        /// </summary>
        public CutMove GetRandomCutMoveInRange(int minRank, int maxRank) {
            List<PlayingCard> candidatePool = new List<PlayingCard>();
            foreach (PlayingCard card in gameDeck) {
                if (card.Rank >= minRank && card.Rank <= maxRank) {
                    candidatePool.Add(card);
                }
            }

            int randomIndex = UnityEngine.Random.Range(0, candidatePool.Count);
            PlayingCard randomPick = candidatePool[randomIndex];
            CutMove result = new CutMove() {
                Player = currentPlayer,
                Card = randomPick,
                Index = gameDeck.IndexOfCard(randomPick),
            };

            return result;
        }

        /// <summary>
        /// Starts a new hand: increases the round counter, clears the play and count history, makes
        /// the move's player dealer and crib owner, and takes the move's deck. It then resets the
        /// hands and crib and clears the starter.
        /// </summary>
        private void ApplyDealMove(DealMove move) {
            currentRound++;
            playMoves.Clear();
            countMoves.Clear();
            cribPlayer = move.Player;
            DealerId = move.Player;
            discardPile.RemoveAllCards();
            gameDeck = move.Deck;
            for (int i = 0; i < Configuration.PlayerCount; i++) {
                playerHands[i].RemoveAllCards();
                playerStates[i] = PlayerState.Playing;
            }
            cribCards.RemoveAllCards();
            topCard = null;
            // The dealt collections replace the hand lists themselves. An optional crib card from
            // the move seeds the crib before any player discards.
            for (int i = 0; i < move.DealtCards.Length; i++) {
                playerHands[i] = move.DealtCards[i];
            }
            if (move.CribCard != null) {
                cribCards.Add(move.CribCard);
            }

            IsPlayerHandGolden = false;

            DealMoveCompleted(move);
        }

        /// <summary>
        /// Once the deal is set up, the player after the dealer discards first. Subclasses can
        /// change this step.
        /// </summary>
        protected virtual void DealMoveCompleted(DealMove move) {
            moveToNextPlayer(move.Player);
            UpdateStage(GameStage.Discard);
        }

        public DiscardMove GetDiscardMove(PlayingCard[] cards) {
            return new DiscardMove() {
                Player = CurrentPlayer,
                FirstCard = cards[0],
                SecondCard = cards[1],
            };
        }

        public CardMove GetMoveForCard(PlayingCard card) {
            CardMove result = new CardMove();
            result.Player = CurrentPlayer;
            result.Card = card;
            if (!CanMakeMove(result)) {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Shuffles either a new cribbage deck or the deck passed in, which is changed in place. It
        /// then deals DealCount rounds, one card per player per round, starting with the player
        /// after currentPlayer. Example: two players, DealCount 6 and currentPlayer 0 deal to 1, 0,
        /// 1, 0 and so on, 12 cards in all.
        /// </summary>
        public virtual DealMove GetDealMove(CardCollection dealDeck = null) {
            DealMove move = new DealMove(configuration.PlayerCount);
            move.Player = cribPlayer;
            move.Deck = dealDeck == null ? Deck.DeckFromType(DeckType.Cribbage) : dealDeck;
            move.Deck.Shuffle();

            int dealPlayer = (currentPlayer + 1) % configuration.PlayerCount;

            for (int j = 0; j < configuration.DealCount; ++j) {
                for (int i = 0; i < configuration.PlayerCount; ++i) {
                    PlayingCard card = move.Deck.DealCard();
                    move.DealtCards[dealPlayer].Add(card);
                    dealPlayer = (dealPlayer + 1) % configuration.PlayerCount;
                }
            }

            return move;
        }

        /// <summary>
        /// These fixed card lists for the golden-hand flow are parsed by AddPlayingCardsFromString.
        /// Subclasses can override them.
        /// </summary>
        protected virtual string GoldenHandPlayerFirstDeal {
            get {
                return "10S,KD,4C,7H,9C,QS";
            }
        }

        protected virtual string GoldenHandOpponentFirstDeal {
            get {
                return "7C,8C,KC,10D,4H,AH";
            }
        }

        protected virtual string GoldenHandFTUEDealCards {
            get {
                return "JH,5S,5C,5D,2C,8D";
            }
        }

        protected virtual string GoldenHandFTUETopCard {
            get {
                return "5H";
            }
        }

        /// <summary>
        /// Makes player 0 the dealer, crib owner and current player, and writes CardDeal directly,
        /// so the stage is set even past GameOver. A normal deal is built, then both hands are
        /// replaced by the fixed lists, each shuffled. It needs at least two players.
        /// </summary>
        public virtual DealMove GetGoldenHandFirstDeal() {
            // reset the player that can deal and has first crib
            DealerId = 0;
            cribPlayer = 0;
            currentPlayer = 0;
            stage = GameStage.CardDeal;
            DealMove move = GetDealMove();
            move.DealtCards[0].Clear();
            move.DealtCards[1].Clear();
            move.Deck.Clear();
            move.DealtCards[0].AddPlayingCardsFromString(GoldenHandPlayerFirstDeal).Shuffle();
            move.DealtCards[1].AddPlayingCardsFromString(GoldenHandOpponentFirstDeal).Shuffle();
        
            // Builds a new full deck and removes each dealt card from it by matching rank and
            // suit, so the deck and the hands never share a card.
            move.Deck = Deck.DeckFromType(DeckType.Cribbage);
            for (int i = 0; i < move.DealtCards.Length; i++) {
                CardCollection hand = move.DealtCards[i];
                for (int j = 0; j < hand.Count; j++) {
                    PlayingCard card = hand[j];
                    PlayingCard killMe = null;
                    for (int k = 0; k < move.Deck.Count; k++) {
                        PlayingCard cardToKill = move.Deck[k];
                        if (cardToKill.Rank == card.Rank && cardToKill.Suit == card.Suit) {
                            killMe = cardToKill;
                            break;
                        }
                    }
                    move.Deck.Remove(killMe);
                }
            }

            // Sets the fixed starter for the next cut. The getter returns the stored card object,
            // so setting isGolden on it marks the stored card.
            GoldenHandTopCard = new PlayingCard (GoldenHandFTUETopCard);
            GoldenHandTopCard.isGolden = true;

            return move;
        }

        /// <summary>
        /// A hand qualifies as golden only if it counts more than 15 with the given starter.
        /// </summary>
        protected virtual bool GoldenHandFilter(CardCollection cards, PlayingCard topCard) {
            int count = CountingUtilities.CountHand(null, cards, topCard, false);
            return count > 15;
        }

        /// <summary>
        /// The pool is the remaining deck plus the current player's hand. Without a preset starter,
        /// CountingUtilities builds a hand that passes GoldenHandFilter. With one, the fixed hand
        /// is used, each of its cards is flagged golden, and the pool becomes the new deck. The
        /// player's current hand is kept on the move as returnedCards.
        /// </summary>
        public GoldenHandMove GetGoldenHandDeal() {
            GoldenHandMove result = null;
            CardCollection cardPool = gameDeck.Copy();
            cardPool.Add(playerHands[currentPlayer]);

            if (GoldenHandTopCard == null) {
                result = CountingUtilities.CreateGoldenHandMove(configuration.DealCount, cardPool, GoldenHandFilter);
            } else {
                result = new GoldenHandMove ();
                result.newHand = CardCollection.Get();
                result.newHand.AddPlayingCardsFromString (GoldenHandFTUEDealCards);
                result.topCard = GoldenHandTopCard;
                result.newDeck = cardPool;
                foreach (PlayingCard card in result.newHand) {
                    card.isGolden = true;
                }
            }
            result.returnedCards = playerHands[currentPlayer].Copy ();
            result.Player = currentPlayer;
            return result;
        }

        public GoldenHandPlayMove GetGoldenHandPlay() {
            GoldenHandPlayMove result = null;
            CardCollection cardPool = gameDeck.Copy();
            cardPool.Add(playerHands[currentPlayer]);
            // The new hand has as many cards as player 0 currently holds, and it is checked
            // against the starter that has already been cut.
            result = CountingUtilities.CreateGoldenHandPlayMove(playerHands[0].Count, topCard, cardPool, GoldenHandFilter);
            result.Player = currentPlayer;
            return result;
        }

        /// <summary>
        /// Decides how a paused round ends, checking in this order. At exactly 31 it ends the round
        /// with no extra points. When every card is out, the last player gets 1 for last card. When
        /// all but one player has called go, GoPlayer gets 1 for go. Otherwise the current player
        /// calls go.
        /// </summary>
        public Move GetCardPlayEndMove() {
            if (currentTotal == 31) {
                EndRoundMove result = new EndRoundMove();
                result.Player = currentPlayer;
                return result;
            } else if (AllCardsPlayed) {
                EndRoundMove result = new EndRoundMove();
                result.Player = currentPlayer;
                result.Points = 1;
                result.Reason = "Last card";
                ExplanationMove explanation = new ExplanationMove();
                explanation.Player = result.Player;
                explanation.Points = result.Points;
                explanation.Reason = result.Reason;
                explanation.scoreAction = ScoreAction.LastCard;
                result.AddExplanation(explanation);
                return result;
            } else if (HasGo) {
                EndRoundMove result = new EndRoundMove();
                result.Player = GoPlayer;
                result.Points = 1;
                result.Reason = "Point for go";
                ExplanationMove explanation = new ExplanationMove();
                explanation.Player = result.Player;
                explanation.Points = result.Points;
                explanation.Reason = result.Reason;
                explanation.scoreAction = ScoreAction.Go;
                result.AddExplanation(explanation);
                return result;
            } else {
                GoMove result = new GoMove();
                result.Type = MoveType.Go;
                result.Player = currentPlayer;
                return result;
            }
        }

        public CardCollection GetHand(int player) {
            return playerHands[player];
        }

        public void SaveGame() {
            AppManager.SaveGame(this);
        }

        /// <summary>
        /// The game counts as won only if the winner's seat is a User type, so a remote player's
        /// win counts as a loss here.
        /// </summary>
        public AlertType GetGameOverAlertType() {
            AlertType result = AlertType.GameWon;
            if (TypeForPlayer(GetWinner()) != PlayerType.User) {
                result = AlertType.GameLost;
            }
            return result;
        }

        /// <summary>
        /// Runs once, guarded on the Ended stage, which is set directly since UpdateStage ignores
        /// changes after GameOver.
        /// </summary>
        public void EndGame()  {
            if (stage != GameStage.Ended) {
                stage = GameStage.Ended;
                // The statistics are built before they are recorded and before the save, so the
                // saved board includes them.
                CreateGameStatistics();
                StatisticsManager.RecordGameStatistics(this);
                AnalyticsManager.Log_ScoreActions(PlayerScoreActions, this);
                SaveGame();
            }
        }

        /// <summary>
        /// Base XP comes from the difficulty payout, for a win or a loss. The skunk bonus applies
        /// only to a win, and a double skunk replaces the single-skunk bonus because it is checked
        /// second.
        /// </summary>
        private void CreateGameStatistics() {
            GameOverStatistics stats = new GameOverStatistics();
            stats.previousLevel = LevelManager.level;
            stats.previousXP = LevelManager.awardedXP;
            PayoutInfo payout = PayoutManager.Payout(Configuration.Difficulty);
            stats.xp = iWon ? payout.win : payout.loss;
            stats.skunkBonus = 0;
            stats.xpBonus = 0;

            if (iWon) {
                if (IsSkunk) {
                    stats.skunkBonus = payout.skunkBonus;
                }
                if (IsDoubleSkunk) {
                    stats.skunkBonus = payout.doubleSkunkBonus;
                }
            }

            ActivePerk[] activePerks = PerkManager.GetActivePerks(PerkType.XP);
            if (activePerks != null && activePerks.Length > 0) {
                stats.xpBonus = 0;
                // Each active XP perk adds the base plus skunk XP again. Example: xp 100, skunk
                // bonus 50 and two perks give an xpBonus of 300.
                for (int i = 0; i < activePerks.Length; i++) {
                    stats.xpBonus += stats.xp + stats.skunkBonus;
                }
            }
            
            LevelManager.AddExperience(stats.totalXp, delegate(bool didLevelUp, long xp) {
                stats.didLevelUp = didLevelUp;
            });

            // Unlocks are looked up at the level reported after AddExperience is called.
            stats.unlockedItems = UnlockManager.ItemsUnlockedAtLevel(LevelManager.level);

            Statistics = stats;
        }
		
		/// <summary>
		/// Checks for null card entries in the hands of players 0 and 1, the crib and the discard
		/// pile, and returns false at the first one found.
		/// </summary>
		public bool VerifyBoard() {
			for ( int playerId = 0; playerId < 2; ++playerId ) {
				CardCollection collection = playerHands[ playerId ];
				foreach ( CardLibrary.PlayingCard card in collection ) {
					if ( card == null ) {
						return false;
					}
				}
			}
			
			foreach ( CardLibrary.PlayingCard card in cribCards ) {
				if ( card == null ) {
					return false;
				}
			}
			
			foreach ( CardLibrary.PlayingCard card in discardPile ) {
				if ( card == null ) {
					return false;
				}
			}
			return true;
		}

        #endregion
    }
}
