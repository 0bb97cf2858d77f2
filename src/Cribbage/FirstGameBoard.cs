namespace Cribbage
{
    using System.Collections.Generic;

    using CardLibrary;

    using Newtonsoft.Json;

    using UnityEngine;

    /// <summary>Implements a simpler tutorial of classic cribbage.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FirstGameBoard : ClassicGameBoard
    {
        // MARK: c-tors
        /// <summary>Do not use this constructor.</summary>
        [JsonConstructor]
        protected FirstGameBoard()
        {
        }

        /// <summary>Constructor method.</summary>
        /// <param name="config">The game configuration dictionary.</param>
        public FirstGameBoard(GameConfiguration config) : base(config)
        {
            DealCount = 0;
            lastHandCardIndex = -1;
            fixedTopCard = null;
            // The tutorial starts near the finish; previous scores sit one point behind so the
            // board shows pegs moving forward.
            CurrentScores[0] = 90;
            CurrentScores[1] = 60;
            PreviousScores[0] = 89;
            PreviousScores[1] = 59;
            UpdateStage(GameStage.CardDeal);
            CribPlayer = 0;
        }

        /// <summary>
        /// Each entry is seven cards for the local player's hand; the last card is kept back as the
        /// cut card. A null entry makes that deal ordinary.
        /// </summary>
        List<string> fixedHandCardList = new List<string>
         {
             "8D,9H,10H,8H,KD,QC,9D",
             "8H,8S,8C,7C,2H,QC,AC",
             "8H,7H,8S,7S,KH,10D,7C",
             "5C,4C,3C,5H,8D,9D,5S",
             "5H,6D,7S,8C,AD,3D,7H",
             "3H,7H,7D,5D,9C,QC,5S",
             "JH,QH,JS,5H,8C,9D,5D",
             "4H,5H,6H,7H,AC,9S,7C"
         };

        PlayingCard fixedTopCard
        {
            get { return (PlayingCard)properties["fixedTopCard"]; }
            set { properties["fixedTopCard"] = value; }
        }

        long lastHandCardIndex
        {
            // must be converted
            get { return (long)properties["lastHandCardIndex"]; }
            set { properties["lastHandCardIndex"] = value; }
        }

        /// <summary>Changes the starting game values for experienced players.</summary>
        /// <param name="experiencedPlayer">True for an experienced start, false otherwise.</param>
        public void SetExperienced(bool experiencedPlayer)
        {
            if (experiencedPlayer)
            {
                CurrentScores[0] = 74;
                CurrentScores[1] = 80;
                PreviousScores[0] = 73;
                PreviousScores[1] = 79;
                // make the second hand a normal deal
                fixedHandCardList[1] = null;
            }
            else
            {
                CurrentScores[0] = 75;
                CurrentScores[1] = 75;
                PreviousScores[0] = 74;
                PreviousScores[1] = 74;
            }

            IsExperienced = experiencedPlayer;
        }

        /// <summary>Flag for whether the player is experienced.</summary>
        public bool IsExperienced { get { object val = null; if (properties.TryGetValue("isExperienced", out val)) { return (bool)val; } return false; } set { properties["isExperienced"] = value; } }

        long DealCount
        {
            // must be converted
            get { return (long)properties["dealCount"]; }
            set { properties["dealCount"] = value; }
        }

        // MARK: GetDealMove
        bool HasNextFixedHand()
        {
            return (lastHandCardIndex + 1) < fixedHandCardList.Count;
        }

        CardCollection GetNextFixedHand(CardCollection deck)
        {
            lastHandCardIndex += 1;
            CardCollection playerHand = null;
            if (lastHandCardIndex < fixedHandCardList.Count)
            {
                string handCards = fixedHandCardList[(int)lastHandCardIndex];
                if (handCards != null)
                {
                    playerHand = CardCollection.Get();
                    playerHand.AddPlayingCardsFromString(handCards);
                    foreach (PlayingCard card in playerHand)
                    {
                        PlayingCard dealtCard = null;
                        foreach (PlayingCard deckCard in deck)
                        {
                            if (deckCard.Rank == card.Rank &&
                                deckCard.Suit == card.Suit)
                            {
                                dealtCard = deckCard;
                                break;
                            }
                        }
                        deck.Remove(dealtCard);
                    }
                }
            }
            return playerHand;
        }

        bool AmIBehind()
        {
            int myScore = CurrentScores[Configuration.PlayerId];
            int mostPoints = 0;
            // only calculate the others
            for (int i = 0; i < Configuration.Players.Count; i++)
            {
                if (i == Configuration.PlayerId)
                {
                    continue;
                }

                mostPoints = Mathf.Max(mostPoints, CurrentScores[i]);
            }

            // there are only two players in any tutorial
            return (mostPoints - 12) >= myScore;
        }

        bool ShouldShowCustomHand()
        {
            // The index starts at -1, so the first deal looks at entry 0.
            int nextIndex = (int)lastHandCardIndex + 1;
            if (nextIndex >= fixedHandCardList.Count)
            {
                return false;
            }

            if (fixedHandCardList[nextIndex] == null)
            {
                return false;
            }

            // DealCount is already incremented for this deal, so values 1 and 2 cover the first
            // two deals.
            if (DealCount < 3)
            {
                return true;
            }
            else if (DealCount < 4 && Configuration.Difficulty <= 2)
            {
                // third chance for a new hand, but only on 3 easiest difficulties
                return true;
            }
            else if (AmIBehind() && HasNextFixedHand())
            {
                return true;
            }

            return false;
        }

        /// <summary>Gets a move to deal cards, either randomly or from a player's collection.
        /// </summary><param name="dealDeck">A player's collection of cards.</param>
        /// <returns>A move to deal out cards to all players in a randomized order.</returns>
        public override DealMove GetDealMove(CardCollection dealDeck = null)
        {
            DealCount += 1;
            if (ShouldShowCustomHand())
            {
                DealMove move = new DealMove(Configuration.PlayerCount);
                move.Player = CribPlayer;
                move.Deck = Deck.DeckFromType(DeckType.Cribbage);
                move.Deck.Shuffle();
                CardCollection cards = GetNextFixedHand(move.Deck);
                // Holds the seventh listed card back so the next cut reveals it.
                fixedTopCard = cards.RemoveLastCard();
                for (int i = 0; i < Configuration.DealCount; i++)
                {
                    PlayingCard card = move.Deck.DealCard();
                    // Fills the opponent's hand at index 1, which assumes two players with the
                    // local player at 0.
                    move.DealtCards[1].Add(card);
                }
                move.DealtCards[Configuration.PlayerId] = cards;
                return move;
            }
            // Advances past the list entry anyway, so a skipped fixed hand is not offered on a
            // later deal.
            lastHandCardIndex += 1;
            return base.GetDealMove(dealDeck);
        }

        // MARK: GetCutDeckMove
        /// <summary>Gets a move to cut a deck.  May be random, based on a fixed card, or taken from a player's deck.
        /// </summary>
        /// <returns>A move to cut the deck.</returns>
        public override CardMove GetCutDeckMove()
        {
            if (fixedTopCard != null)
            {
                CardMove move = GetCutDeckMove(fixedTopCard);
                // Cleared so only the cut right after a fixed deal is forced.
                fixedTopCard = null;
                return move;
            }
            return base.GetCutDeckMove();
        }

        // MARK: ApplyMoveInternal
        /// <summary>Changes the game state using a move. Only gameboards may call this method.</summary>
        /// <param name="move">The game play move to make.</param>
        protected override void ApplyMoveInternal(Move move)
        {
            // Local flags make each tutorial milestone log once per device, not once per game.
            if (move.Type == MoveType.Discard && !StorageManager.LocalFlag("FirstDiscard"))
            {
                AnalyticsManager.Log_Tutorial_CompletedFirstDiscard();
                StorageManager.SetLocalFlag("FirstDiscard", true);
            }

            base.ApplyMoveInternal(move);

            // Checked after the base call so the stage reflects the move just applied.
            if (Stage == GameStage.CountDone && !StorageManager.LocalFlag("FirstRound"))
            {
                AnalyticsManager.Log_Tutorial_CompletedFirstRound();
                StorageManager.SetLocalFlag("FirstRound", true);
            }
            else if (Stage == GameStage.GameOver && !StorageManager.LocalFlag("FirstGameOver"))
            {
                AnalyticsManager.Log_Tutorial_CompletedFirstGame(this);
                StorageManager.SetLocalFlag("FirstGameOver", true);
            }
        }
    }
}
