/*
 * Defines the serializable records of a cribbage game: a Move base with type, player and id,
 * subclasses for dealing, cutting, discarding, counting, mugging, golden-hand actions and round
 * ends, and the Hint and Player types. Each subclass constructor stamps its own MoveType into the
 * base type field. ScoredMove adds points, the earlier score, state and stage, and a list of
 * ExplanationMove entries. ExplanationMove instances come from ObjectPool and go back to it when
 * the ScoredMove holding them resets. CountMove and MugMove work out over-, under- and
 * perfect-count results from Autocount, Penalty and PointAdjustment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using CardLibrary;
using Cribbage;

namespace Cribbage
{
    /// <summary>
    /// Keeps all values in one serialized dictionary, and the typed properties read them back by
    /// key.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Hint{
        [JsonProperty]
        Dictionary<string, object> properties;

        /// <summary>
        /// Every key is written here so the getters below never hit a missing key; numbers are
        /// converted, as a saved hint reads them back as 64-bit values.
        /// </summary>
        public Hint (){
            properties = new Dictionary<string, object>();
            Type = MoveType.CardPlay;
            Player = 0;
            Move = null;
            Reason = null;
        }

        public Hint (int player, Move move, string reason) : this (){
            Player = player;
            Move = move;
            Reason = reason;
        }


        public MoveType Type{
            // Convert.ToInt32 turns the stored value into its integer form, and the cast restores
            // the MoveType.
            get{ return (MoveType)Convert.ToInt32(properties["type"]); }
            set{ properties["type"] = value; }
        }

        public int Player{
            get{ return Convert.ToInt32(properties["player"]); }
            set{ properties["player"] = value; }
        }

        public Move Move{
            // A direct cast, so a stored value that is neither a Move nor null throws
            // InvalidCastException.
            get{ return (Move)properties["move"]; }
            set{ properties["move"] = value; }
        }

        public string Reason{
            get{ return (string)properties["reason"]; }
            set{ properties["reason"] = value; }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CountMove : ScoredMove {
        /// <summary>
        /// Autocount starts true, and while it stays true the base over-, under- and perfect-count
        /// checks all return false.
        /// </summary>
        public CountMove() : base (){ 
            Autocount = true;
            Type = MoveType.Count;
        }

        [JsonProperty]
        public bool Autocount;
        [JsonProperty]
        public CardCollection Cards = CardCollection.Get();
        [JsonProperty]
        public bool isCrib;
        [JsonProperty]
        public int PointAdjustment;
        [JsonProperty]
        public int Penalty;

        /// <summary>
        /// Over-counting is decided by Penalty, not by PointAdjustment.
        /// </summary>
        public virtual bool IsOverCount
        {
            get { return !Autocount && Penalty > 0; }
        }

        /// <summary>
        /// Under-count and perfect-count look at the sign of PointAdjustment: -3 is an under-count
        /// and 0 is a perfect count.
        /// </summary>
        public virtual bool IsUnderCount
        {
            get { return !Autocount && PointAdjustment < 0; }
        }

        public virtual bool IsPerfectCount
        {
            get { return !Autocount && PointAdjustment == 0; }
        }

        /// <summary>
        /// Returns PointAdjustment as it stands when the move is over-counted, and 0 otherwise.
        /// </summary>
        public int OverCountedPoints
        {
            get
            {
                int faults = 0;
                if (IsOverCount)
                {
                    faults = PointAdjustment;
                }

                return faults;
            }
        }

        /// <summary>
        /// For a manual count with PointAdjustment -3 this gives 3 missed points; every other case
        /// gives 0.
        /// </summary>
        public int MissedPoints
        {
            get
            {
                int misses = 0;
                if (IsUnderCount)
                {
                    misses = Mathf.Abs(PointAdjustment);
                }

                return misses;
            }
        }

        /// <summary>
        /// Sums the points of the explanation entries, separately from Points. Each item in
        /// Explanation must be an ExplanationMove, or the foreach cast throws.
        /// </summary>
        public int TotalPoints
        {
            get
            {
                int total = 0;
                foreach (ExplanationMove move in Explanation)
                {
                    total += move.Points;
                }

                return total;
            }
        }

        /// <summary>
        /// When over-counted, returns Penalty plus Points, for example 2 + 8 = 10. Otherwise
        /// returns Points minus PointAdjustment: 6 - (-3) = 9 for an under-count, or Points itself
        /// when the adjustment is 0.
        /// </summary>
        public int PossiblePoints
        {
            get
            {
                if (IsOverCount)
                {
                    return Penalty + Points;
                }

                return Points - PointAdjustment;
            }
        }

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CutMove : Move {

        public CutMove() : base () { Type = MoveType.Cut; index = 0; card = null; }

        [JsonProperty]
        private int index;
        [JsonProperty]
        private CardLibrary.PlayingCard card;

        public CardLibrary.PlayingCard Card
        {
            get { return card; }
            set { card = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DealMove : Move {

        /// <summary>
        /// Fills one collection from CardCollection.Get for each player. Deck and CribCard stay
        /// null until they are set.
        /// </summary>
        public DealMove (int playerCount) : base () { 
            Type = MoveType.Deal;
            DealtCards = new CardCollection[playerCount];
            for(int i = 0; i < playerCount; i++){
                DealtCards[i] = CardCollection.Get();
            }
        }

        [JsonProperty]
        public CardCollection Deck;
        [JsonProperty]
        public CardCollection[] DealtCards;
        [JsonProperty]
        public PlayingCard CribCard;        
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DiscardMove : Move {

        public DiscardMove() : base () { Type = MoveType.Discard; count = 0; firstCard = null; secondCard = null;}

        [JsonProperty]
        int count;
        [JsonProperty]
        CardLibrary.PlayingCard firstCard;
        [JsonProperty]
        CardLibrary.PlayingCard secondCard;

        public CardLibrary.PlayingCard FirstCard
        {
            get { return firstCard; }
            set { firstCard = value; }
        }

        public CardLibrary.PlayingCard SecondCard
        {
            get { return secondCard; }
            set { secondCard = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class EndRoundMove : ScoredMove {

        public EndRoundMove () : base () { 
            Cards = CardCollection.Get();
            Type = MoveType.EndRound;
        }

        [JsonProperty]
        public CardCollection Cards;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ExplanationMove : ScoredMove {

        /// <summary>
        /// ScoredMove's constructor has already called this overridden Reset. That works because C#
        /// runs this class's field initializers before the base constructor, so Cards is not null
        /// at that point; this call clears it again.
        /// </summary>
        public ExplanationMove () : base () {
            Reset();
        }

        [JsonProperty]
        public CardCollection Cards = CardCollection.Get();
        [JsonProperty]
        public ScoreAction scoreAction;
        [JsonProperty]
        public PlayingCard Card;


        #region Memory Pooling
        /// <summary>
        /// Makes the allocator and cleanup be handed to ObjectPool only on the first Get.
        /// </summary>
        static bool hasRegistered = false;

        /// <summary>
        /// Resets the base first, which releases any explanation entries, then drops the card
        /// references so a reused instance starts empty.
        /// </summary>
        protected override void Reset(){
            base.Reset();
            Card = null;
            Cards.Clear();
        }

        static void RegisterPool(){
            if(!hasRegistered){
                ObjectPool.RegisterPool<ExplanationMove>(CollectionAllocator, PoolCleanup);
                hasRegistered = true;
            }   
        }

        static object CollectionAllocator() {
            return new ExplanationMove();
        }

        /// <summary>
        /// Registered with the pool as its cleanup step, and it resets the instance.
        /// </summary>
        static void PoolCleanup(System.Object o) {
            ((ExplanationMove)o).Reset();
        }

        /// <summary>
        /// Registers the pool on first use, then takes an instance from it. ScoredMove.Reset
        /// releases the entries it holds.
        /// </summary>
        public static ExplanationMove Get(){
            RegisterPool();
            return ObjectPool.GetPooledObject<ExplanationMove>();
        }

        public void Release(){
            ObjectPool.ReleasePooledObject<ExplanationMove>(this);
        }

        #endregion Memory Pooling
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GoldenHandMove : Move {

        public GoldenHandMove () : base () { Type = MoveType.GoldenHand; }

        [JsonProperty]
        public CardCollection returnedCards;
        [JsonProperty]
        public CardCollection newHand;
        [JsonProperty]
        public CardCollection newDeck;
        [JsonProperty]
        public PlayingCard topCard;
        [JsonProperty]
        public CardCollection prevHand;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GoldenHandPlayMove : Move {

        public GoldenHandPlayMove () : base () { Type = MoveType.GoldenHandPlay; }
        [JsonProperty]
        public CardCollection newHand;
        [JsonProperty]
        public CardCollection newDeck;
        [JsonProperty]
        public CardCollection prevHand;
        
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Move {

        /// <summary>
        /// A new move is a card play by player 0, with moveId -1.
        /// </summary>
        public Move () {
            type = MoveType.CardPlay;
            player = 0;
            moveId = -1;
        }

        [JsonProperty]
        private MoveType type;
        [JsonProperty]
        private int player; 
        [JsonProperty]
        private int moveId;

        public MoveType Type
        {
            get { return type; }
            set { type = value; }
        }

        public int Player
        {
            get { return player; }
            set { player = value; }
        }

        public int MoveId
        {
            get { return moveId; }
            set { moveId = value; }
        }

        public virtual string DebugString
        {
            get
            {
                return String.Format("{0} -> player: {1}; moveId: {2}", GetType().Name, player, moveId);
            }
        }

        /// <summary>
        /// Subclasses override this hook: ScoredMove releases its explanation entries and
        /// ExplanationMove also clears its cards.
        /// </summary>
        protected virtual void Reset() { }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MugMove : CountMove {

        /// <summary>
        /// Starts as a manual count, so the base under-count and perfect-count checks apply to it.
        /// </summary>
        public MugMove () : base () { Autocount = false; Type = MoveType.Mug; }

        [JsonProperty]
        public int MugOverCount;

        /// <summary>
        /// Adds MugOverCount as a second trigger alongside Penalty and ignores Autocount.
        /// </summary>
        public override bool IsOverCount
        {
            get { return Penalty > 0 || MugOverCount > 0; }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class NoMugMove : Move {
        public NoMugMove () : base () { Type = MoveType.NoMug; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ScoredMove : Move {

        /// <summary>
        /// The virtual Reset goes to the most derived override even during construction. On a new
        /// move the explanation list is empty, so nothing is released.
        /// </summary>
        public ScoredMove () {
            Reset();
        }

        [JsonProperty]
        private int points;
        [JsonProperty]
        private int previousScore;
        [JsonProperty]
        private int previousTotal;
        [JsonProperty]
        private PlayerState previousState;
        [JsonProperty]
        private string reason;
        [JsonProperty]
        private GameStage previousStage;
        /// <summary>
        /// Untyped list of ExplanationMove entries, and both TotalPoints and Reset cast each item.
        /// </summary>
        [JsonProperty]
        private ArrayList explanation = new ArrayList();

        public int Points
        {
            get { return points; }
            set { points = value; }
        }

        public int PreviousScore
        {
            get { return previousScore; }
            set { previousScore = value; }
        }

        public int PreviousTotal
        {
            get { return previousTotal; }
            set { previousTotal = value; }
        }

        public PlayerState PreviousState
        {
            get { return previousState; }
            set { previousState = value; }
        }

        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        public ArrayList Explanation
        {
            get { return explanation; }
            set { explanation = value; }
        }

        public GameStage PreviousStage
        {
            get { return previousStage; }
            set { previousStage = value; }
        }

        public override string DebugString
        {
            get
            {
                // Serializes the explanation list into the text, so the output grows with the
                // number of entries.
                return String.Format("{0} points: {1}; explaination: {2}", base.DebugString, points, JsonConvert.SerializeObject(explanation, Formatting.Indented));
            }
        }

        /// <summary>
        /// Releases every explanation entry back to the pool before clearing the list, so this move
        /// no longer holds them.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();

            if (explanation != null && explanation.Count > 0)
            {

                foreach (ExplanationMove move in explanation)
                {
                    move.Release();
                }

                explanation.Clear();
            }
        }

        /// <summary>
        /// The added entry is released to the pool when this move next resets.
        /// </summary>
        public void AddExplanation(ExplanationMove exp)
        {
            explanation.Add(exp);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Player
    {
        /// <summary>
        /// Seats as Move.Player numbers them: the user and the opponent.
        /// </summary>
        public const int Player1 = PlayerIndex.User;
        public const int Player2 = PlayerIndex.App;

        /// <summary>
        /// Starts as seat 0, a user named "Player"; GameConfiguration sets the id, name and type
        /// for each seat it builds.
        /// </summary>
        public Player()
        {
            playerId = 0;
            type = PlayerType.User;
            name = "Player";
        }

        [JsonProperty]
        private int playerId;
        [JsonProperty]
        private PlayerType type;
        [JsonProperty]
        private string name;

        public int PlayerId
        {
            get { return playerId; }
            set { playerId = value; }
        }

        public PlayerType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

    }

}
