/*
 * Classic cribbage board that, during the play stage at low difficulty, suggests a card for the
 * local player. It tries hint builders in a fixed order: reaching 15, reaching 31, extending a
 * run, matching a pair, and finally a fallback that avoids risky totals. Each builder reads
 * CurrentTotal and DiscardPile from the base board and returns null when it has nothing to offer,
 * so the next builder gets a turn. Dealing defers to the base board, but with three players one
 * extra card is taken for the crib.
 */
namespace Cribbage
{
    using System.Collections.Generic;

    using CardLibrary;

    using Newtonsoft.Json;

    using UnityEngine;

    /// <summary>Implements the classic cribbage game board and rules.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ClassicGameBoard : GameBoard
    {
        // MARK: c-tors
        /// <summary>Do not use this constructor.</summary>
        [JsonConstructor]
        protected ClassicGameBoard()
        {
        }

        /// <summary>Constructor method.</summary>
        /// <param name="config">The game configuration dictionary.</param>
        public ClassicGameBoard(GameConfiguration config) : base(config)
        {
            // Runs after base(config), so the overrides act on a board already set up from the
            // configuration.
            BoardOverrides.ApplyOverridesToBoard(this);
        }

        // MARK: GetMoveHint
        private int PointsForCard(PlayingCard card)
        {
            // Ranks of 10 and above are worth 10 toward the count, so a rank of 12 yields 10 while
            // a rank of 7 yields 7.
            return card.Rank < 10 ? card.Rank : 10;
        }

        private Hint Make15Hint(List<Move> moves)
        {
            // A single card is worth at most 10, so 5 is the lowest total from which 15 can be
            // reached. For example, a total of 7 needs a card worth 8.
            if (CurrentTotal >= 5 && CurrentTotal < 15)
            {
                // Returns the first qualifying move in list order, not the best one.
                foreach (CardMove move in moves)
                {
                    int points = PointsForCard(move.Card);
                    if (points + CurrentTotal == 15)
                    {
                        return new Hint(Configuration.PlayerId, move, "Earn 2 Points for reaching 15");
                    }
                }
            }

            return null;
        }

        private Hint Make31Hint(List<Move> moves)
        {
            // As with 15, a 10-valued card makes 21 the lowest total from which 31 can be reached.
            if (CurrentTotal >= 21 && CurrentTotal < 31)
            {
                foreach (CardMove move in moves)
                {
                    int points = PointsForCard(move.Card);
                    if (points + CurrentTotal == 31)
                    {
                        return new Hint(Configuration.PlayerId, move, "Earn 2 Points for reaching 31");
                    }
                }
            }

            return null;
        }

        private Hint MakePairHint(List<Move> moves)
        {
            // A nonzero total means cards have been played in this count, so the pile has a last
            // card to match against.
            if (CurrentTotal > 0)
            {
                // Counts the run of equal ranks at the top of the pile, including the last card.
                // For a pile ending 7,9,9 the count is 2, so playing another 9 makes three of a
                // kind.
                int pairsMatched = 1;
                PlayingCard lastCard = DiscardPile.LastCard;

                for (int i = DiscardPile.Count - 2; i >= 0; i--)
                {
                    PlayingCard card = DiscardPile[i];
                    if (card.Rank == lastCard.Rank)
                    {
                        pairsMatched++;
                    }
                    else
                    {
                        break;
                    }
                }

                foreach (CardMove playerMove in moves)
                {
                    if (lastCard.Rank == playerMove.Card.Rank)
                    {
                        if (pairsMatched == 1)
                        {
                            return new Hint(Configuration.PlayerId, playerMove, "Earn 2 Points for a Pair");
                        }
                        else if (pairsMatched == 2)
                        {
                            return new Hint(Configuration.PlayerId, playerMove, "Earn 3 Points for 3 of a kind");
                        }
                        else
                        {
                            return new Hint(Configuration.PlayerId, playerMove, "Earn 4 Points for 4 of a kind");
                        }
                    }
                }
            }

            return null;
        }

        private static bool IsSeries(CardCollection cards)
        {
            if (cards.Count < 3)
            {
                return false;
            }

            // Sorting reorders the passed collection in place. MakeSeriesHint rebuilds it before
            // each attempt.
            cards.Sort(CardSort.RankSuit);
            bool series = true;
            int rank = cards[0].Rank;
            for (int i = 1; i < cards.Count; i++)
            {
                // Each card must be exactly one rank above the one before it, which holds only
                // when there are no gaps or repeats among ranks. Example: 4,5,6 passes; 4,6,7 and
                // 4,4,5 fail.
                if (cards[i].Rank != rank + i)
                {
                    series = false;
                }
            }

            return series;
        }

        private Hint MakeSeriesHint(List<Move> moves)
        {
            if (DiscardPile.Count >= 2)
            {
                // One collection is reused for every candidate and is cleared at the start of each
                // pass.
                CardCollection cards = CardCollection.Get();
                foreach (CardMove move in moves)
                {
                    cards.RemoveAllCards();
                    // The whole pile plus the candidate is tested first, which gives the longest
                    // possible run.
                    cards.Add(DiscardPile);
                    cards.Add(move.Card);
                    if (IsSeries(cards))
                    {
                        // Uses CurrentPlayer, which GetMoveHint has already checked equals the
                        // local player.
                        return new Hint(CurrentPlayer, move, $"Series of {cards.Count}");
                    }

                    // Drops the oldest pile cards one by one, always keeping the last two, so
                    // shorter runs at the top of the pile are tried. For a pile of 2,9,5,6 and a
                    // candidate of 7, the full set fails and removing the 2 still fails. Removing
                    // the 9 leaves 5,6,7, a series of 3.
                    for (int i = 0; i < DiscardPile.Count - 2; i++)
                    {
                        cards.Remove(DiscardPile[i]);
                        if (IsSeries(cards))
                        {
                            return new Hint(CurrentPlayer, move, $"Series of {cards.Count}");
                        }
                    }
                }
            }

            return null;
        }

        // fallback hint that steers away from totals of 5, 10, 21 and 26
        private Hint MakeDefaultHint(List<Move> moves)
        {
            Move pick = null;

            foreach (CardMove cardMove in moves)
            {
                int total = CurrentTotal + PointsForCard(cardMove.Card);
                // Totals of 5 and 21 sit ten below 15 and 31, and totals of 10 and 26 sit five
                // below them. Each is one card away from a scoring total for the next player.
                if (total != 5 && total != 10 && total != 21 && total != 26)
                {
                    pick = cardMove;
                    break;
                }
            }

            if (pick == null)
            {
                // Unity's integer Random.Range excludes its upper bound, so any index of moves can
                // be picked.
                pick = moves[Random.Range(0, moves.Count)];
            }

            // A total of zero means this card leads the count, so the advice about leading with a
            // 5 or 10 applies.
            if (CurrentTotal == 0)
            {
                return new Hint(Configuration.PlayerId, pick, "It's usually a bad idea to start with a 5 or 10");
            }
            else
            {
                return new Hint(Configuration.PlayerId, pick, null);
            }
        }

        /// <inheritdoc />
        protected override Hint GetMoveHint()
        {
            Hint hint = null;
            // Hints are only given at difficulty 1 or lower, on the local player's turn, while
            // cards are being played.
            if (Configuration.Difficulty <= 1 && CurrentPlayer == Configuration.PlayerId && Stage == GameStage.PlayCards)
            {
                List<Move> moves = GetPossibleMoves();
                // With exactly one move left there is a fixed message. With no moves the result
                // stays null.
                if (moves.Count > 1)
                {
                    if (hint == null)
                    {
                        hint = Make15Hint(moves);
                    }

                    if (hint == null)
                    {
                        hint = Make31Hint(moves);
                    }

                    if (hint == null)
                    {
                        hint = MakeSeriesHint(moves);
                    }

                    if (hint == null)
                    {
                        hint = MakePairHint(moves);
                    }

                    if (hint == null)
                    {
                        hint = MakeDefaultHint(moves);
                    }
                }
                else if (moves.Count == 1)
                {
                    hint = new Hint(CurrentPlayer, moves[0], "Time to Play your last card");
                }
            }

            return hint;
        }

        /// <summary>Gets a move to deal cards, either randomly or from a player's collection.</summary>
        /// <param name="dealDeck">A player's collection of cards.</param>
        /// <returns>A move to deal out cards to all players in a randomized order.</returns>
        public override DealMove GetDealMove(CardCollection dealDeck = null)
        {
            DealMove move = base.GetDealMove(dealDeck);
            if (configuration.PlayerCount == 3)
            {
                // With three players, one more card is dealt from the move's deck after the base
                // deal and set aside as the crib card.
                move.CribCard = move.Deck.DealCard();
            }

            return move;
        }
    }
}
