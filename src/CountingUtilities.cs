/*
 * Scores cribbage cards and deals hands that meet a condition. CountPlayMove scores one play
 * against the pile. CountHand and CountCrib copy the cards into a pooled collection and pass them
 * to CountCards, which scores nobs, flushes, pairs, runs and fifteens; when given a move, it
 * records an ExplanationMove on that move for each item. CountCards releases each ExplanationMove
 * it does not hand to the move. BestOfFourCount scores four-card subsets through CountHand, and
 * the golden-hand methods reshuffle and redeal from the caller's deck until a filter accepts the
 * hand.
 */
using CardLibrary;
using Cribbage;
using System;
using System.Collections.Generic;
using Mathf = UnityEngine.Mathf;

/// <summary>
/// Utility methods for counting cards in crib, hand, etc.
/// </summary>
public class CountingUtilities
{
	public CountingUtilities()
	{
	}

	/// <summary>
	/// Maps a rank of 1 to 13 to its plural name for explanation text; any other rank yields an
	/// empty string.
	/// </summary>
	private static string GetNameForCard(PlayingCard card)
	{
		var name = string.Empty;
		switch (card.Rank)
		{
			case 1:
				name = "Aces";
				break;
			case 2:
				name = "Twos";
				break;
			case 3:
				name = "Threes";
				break;
			case 4:
				name = "Fours";
				break;
			case 5:
				name = "Fives";
				break;
			case 6:
				name = "Sixes";
				break;
			case 7:
				name = "Sevens";
				break;
			case 8:
				name = "Eights";
				break;
			case 9:
				name = "Nines";
				break;
			case 10:
				name = "Tens";
				break;
			case 11:
				name = "Jacks";
				break;
			case 12:
				name = "Queens";
				break;
			case 13:
				name = "Kings";
				break;
		}

		return name;
	}

	/// <summary>
	/// Scores the latest play in the pegging sequence. Runs are tested on the last 7, 6, 5, 4 and
	/// then 3 cards of the pile, longest first. A run that is found sets breakSeries, so the
	/// shorter windows are skipped. Then matching ranks at the end of the pile score pairs, and the
	/// sum of the whole pile scores 15 or 31. Points are added to move.Points, not assigned.
	/// </summary>
	public static void CountPlayMove(CardMove move, CardCollection discardPile)
	{
		bool breakSeries = false;

		// Pooled scratch collection reused for every run window and released at the end of the
		// method.
		CardCollection hypoheticalHand = CardCollection.Get();

		// Check series of
		// 7
		if (discardPile.Count >= 7)
		{
			for (int i = 0; i < 7; i++)
			{
				// Index Count - i - 1 walks back from the last element, so the window holds the
				// most recent cards.
				PlayingCard currentCard = discardPile[discardPile.Count - i - 1];
				hypoheticalHand.Add(currentCard);
			}

			hypoheticalHand.Sort(CardSort.RankSuit);
			PlayingCard card = hypoheticalHand[0];
			int previousRank = card.Rank;
			for (int i = 1; i < 7; i++)
			{
				card = hypoheticalHand[i];

				if (card.Rank != previousRank + 1)
				{
					break;
				}
				else
				{
					previousRank = card.Rank;
					// Reaching the final index means every neighbour differed by exactly one rank.
					if (i == 6)
					{
						breakSeries = true;
					}
				}
			}

			if (breakSeries)
			{
				move.Points += 7;
				move.Reason = "7 points for series of 7.";
				var explanationMove = ExplanationMove.Get();
				explanationMove.Player = move.Player;
				explanationMove.Points = 7;
				explanationMove.Reason = "Series of 7";
				explanationMove.scoreAction = ScoreAction.SeriesOf7;
				move.AddExplanation(explanationMove);
			}
		}

		// Check series of 
		// 6 
		if (discardPile.Count >= 6 && breakSeries == false)
		{
			// Clears the window left by the longer check; the 7-card check starts from a fresh
			// collection.
			hypoheticalHand.RemoveAllCards();
			for (int i = 0; i < 6; i++)
			{
				PlayingCard currentCard = discardPile[discardPile.Count - i - 1];
				hypoheticalHand.Add(currentCard);
			}

			hypoheticalHand.Sort(CardSort.RankSuit);

			PlayingCard card = hypoheticalHand[0];
			int previousRank = card.Rank;
			for (int i = 1; i < 6; i++)
			{
				card = hypoheticalHand[i];

				if (card.Rank != previousRank + 1)
				{
					break;
				}
				else
				{
					previousRank = card.Rank;
					if (i == 5)
					{
						breakSeries = true;
					}
				}
			}

			if (breakSeries)
			{
				move.Points += 6;
				move.Reason = "6 points for series of 6. ";
				var explanationMove = ExplanationMove.Get();
				explanationMove.Player = move.Player;
				explanationMove.Points = 6;
				explanationMove.Reason = "Series of 6";
				explanationMove.scoreAction = ScoreAction.SeriesOf6;
				move.AddExplanation(explanationMove);
			}
		}

		// Check series of 
		// 5 
		if (discardPile.Count >= 5 && breakSeries == false)
		{
			hypoheticalHand.RemoveAllCards();
			for (int i = 0; i < 5; i++)
			{
				PlayingCard currentCard = discardPile[discardPile.Count - i - 1];
				hypoheticalHand.Add(currentCard);
			}

			hypoheticalHand.Sort(CardSort.RankSuit);

			PlayingCard card = hypoheticalHand[0];
			int previousRank = card.Rank;
			for (int i = 1; i < 5; i++)
			{
				card = hypoheticalHand[i];

				if (card.Rank != previousRank + 1)
				{
					break;
				}
				else
				{
					previousRank = card.Rank;
					if (i == 4)
					{
						breakSeries = true;
					}
				}
			}

			if (breakSeries)
			{
				move.Points += 5;
				move.Reason = "5 points for series of 5. ";
				var explanationMove = ExplanationMove.Get();
				explanationMove.Player = move.Player;
				explanationMove.Points = 5;
				explanationMove.Reason = "Series of 5";
				explanationMove.scoreAction = ScoreAction.SeriesOf5;
				move.AddExplanation(explanationMove);
			}
		}

		// Check series of 
		// 4
		if (discardPile.Count >= 4 && breakSeries == false)
		{
			hypoheticalHand.RemoveAllCards();
			for (int i = 0; i < 4; i++)
			{
				PlayingCard currentCard = discardPile[discardPile.Count - i - 1];
				hypoheticalHand.Add(currentCard);
			}

			hypoheticalHand.Sort(CardSort.RankSuit);

			PlayingCard card = hypoheticalHand[0];
			int previousRank = card.Rank;
			for (int i = 1; i < 4; i++)
			{
				card = hypoheticalHand[i];

				if (card.Rank != previousRank + 1)
				{
					break;
				}
				else
				{
					previousRank = card.Rank;
					if (i == 3)
					{
						breakSeries = true;
					}
				}
			}

			if (breakSeries)
			{
				move.Points += 4;
				move.Reason = "4 points for series of 4. ";
				var explanationMove = ExplanationMove.Get();
				explanationMove.Player = move.Player;
				explanationMove.Points = 4;
				explanationMove.Reason = "Series of 4";
				explanationMove.scoreAction = ScoreAction.SeriesOf4;
				move.AddExplanation(explanationMove);
			}
		}

		// Check series of 
		// 3 
		if (discardPile.Count >= 3 && breakSeries == false)
		{
			hypoheticalHand.RemoveAllCards();
			for (int i = 0; i < 3; i++)
			{
				PlayingCard currentCard = discardPile[discardPile.Count - i - 1];
				hypoheticalHand.Add(currentCard);
			}

			// Sorting finds a run in any play order as strictly rising ranks. Example: last plays
			// 5, 3, 4 sort to 3, 4, 5 and pass; 4, 4, 5 fails because the repeated 4 is not
			// previous + 1.
			hypoheticalHand.Sort(CardSort.RankSuit);

			PlayingCard card = hypoheticalHand[0];
			int previousRank = card.Rank;
			for (int i = 1; i < 3; i++)
			{
				card = hypoheticalHand[i];

				if (card.Rank != previousRank + 1)
				{
					break;
				}
				else
				{
					previousRank = card.Rank;
					if (i == 2)
					{
						breakSeries = true;
					}
				}
			}

			if (breakSeries)
			{
				move.Points += 3;
				move.Reason = "3 points for series of 3. ";
				var explanationMove = ExplanationMove.Get();
				explanationMove.Player = move.Player;
				explanationMove.Points = 3;
				explanationMove.Reason = "Series of 3";
				explanationMove.scoreAction = ScoreAction.SeriesOf3;
				move.AddExplanation(explanationMove);
			}
		}

		// Check quad
		int cardsInARow = 0;
		// Counts cards of the played card's rank from the last element downward and stops at the
		// first different rank, so only consecutive matches count. Example: a pile ending 9, 5, 5,
		// 5 with a 5 played gives 3.
		for (int i = discardPile.Count - 1; i >= 0; i--)
		{
			PlayingCard currentCard = discardPile[i];
			if (currentCard.Rank == move.Card.Rank)
			{
				cardsInARow++;
			}
			else
			{
				break;
			}
		}
		// Four, three and two matches score 12, 6 and 2; a single card scores nothing.
		if (cardsInARow == 4)
		{
			move.Points += 12;
			move.Reason = "12 points for quads. ";
			var explanationMove = ExplanationMove.Get();
			explanationMove.Player = move.Player;
			explanationMove.Points = 12;
			explanationMove.Reason = "Quad of " + GetNameForCard(move.Card);
			explanationMove.scoreAction = ScoreAction.Quad;
			move.AddExplanation(explanationMove);
		}
		else if (cardsInARow == 3)
		{
			move.Points += 6;
			move.Reason = "6 points for triples. ";
			var explanationMove = ExplanationMove.Get();
			explanationMove.Player = move.Player;
			explanationMove.Points = 6;
			explanationMove.Reason = "Triple " + GetNameForCard(move.Card);
			explanationMove.scoreAction = ScoreAction.Triple;
			move.AddExplanation(explanationMove);
		}
		else if (cardsInARow == 2)
		{
			move.Points += 2;
			move.Reason = "2 points for doubles. ";
			var explanationMove = ExplanationMove.Get();
			explanationMove.Player = move.Player;
			explanationMove.Points = 2;
			explanationMove.Reason = "Pair of " + GetNameForCard(move.Card);
			explanationMove.scoreAction = ScoreAction.Pair;
			move.AddExplanation(explanationMove);
		}

		// 15 or 31
		int total = 0;
		// Jack, queen and king count 10, so a pile of 7, K totals 17. Every card in the pile is
		// summed, and only exactly 15 or 31 scores.
		foreach (var card in discardPile)
		{
			int rank = card.Rank > 10 ? 10 : card.Rank;
			total += rank;
		}

		if (total == 15)
		{
			move.Points += 2;
			// Reason is appended here rather than assigned.
			move.Reason += "2 points for 15.";
			var explanationMove = ExplanationMove.Get();
			explanationMove.Player = move.Player;
			explanationMove.Points = 2;
			explanationMove.Reason = "Fifteen";
			explanationMove.scoreAction = ScoreAction.Fifteen;
			move.AddExplanation(explanationMove);
		}
		else if (total == 31)
		{
			move.Points += 2;
			move.Reason += "2 points for 31.";
			var explanationMove = ExplanationMove.Get();
			explanationMove.Player = move.Player;
			explanationMove.Points = 2;
			explanationMove.Reason = "Thirty-One";
			explanationMove.scoreAction = ScoreAction.ThirtyOne;
			move.AddExplanation(explanationMove);
		}

		// Returns the scratch collection to its pool.
		hypoheticalHand.Release();
	}

	/// <summary>
	/// Maps a run length of 3 to 7 to its ScoreAction; any other length gives None.
	/// </summary>
	private static ScoreAction ScoreActionForSeriesCount(int count)
	{
		var scoreAction = ScoreAction.None;

		switch (count)
		{
			case 3:
				scoreAction = ScoreAction.SeriesOf3; break;
			case 4:
				scoreAction = ScoreAction.SeriesOf4; break;
			case 5:
				scoreAction = ScoreAction.SeriesOf5; break;
			case 6:
				scoreAction = ScoreAction.SeriesOf6; break;
			case 7:
				scoreAction = ScoreAction.SeriesOf7; break;
		}
		return scoreAction;
	}

	/// <summary>
	/// Count points for a show (hand or crib)
	/// </summary>
	/// <param name="move">Move.</param>
	/// <param name="hand">Hand.</param>
	/// <param name="topCard">Top card.</param>
	/// <param name="isDealer">If set to <c>true</c> the player is the dealer.</param>
	public static int CountHand(CountMove move, CardLibrary.CardCollection hand, PlayingCard topCard, bool isDealer)
	{
		CardLibrary.CardCollection copiedHand = CardCollection.Get();
		copiedHand.Add(hand);
		var result = CountCards(move, copiedHand, topCard, isDealer);
		copiedHand.Release();
		return result;
	}

	/// <summary>
	/// Same as CountHand but with isCrib set, so a four-card flush only scores when the top card
	/// matches.
	/// </summary>
	public static int CountCrib(CountMove move, CardLibrary.CardCollection crib, PlayingCard topCard, bool isDealer)
	{
		CardLibrary.CardCollection copiedCrib = CardCollection.Get();
		copiedCrib.Add(crib);
		var result = CountCards(move, copiedCrib, topCard, isDealer, true);
		copiedCrib.Release();
		return result;
	}

	/// <summary>
	/// Scores nobs and the flush first. It then adds the top card and sorts by rank before scoring
	/// pairs, runs and fifteens. With a null move, only the total is returned. Otherwise each item
	/// becomes an ExplanationMove on the move, and move.Points is set to the total, replacing any
	/// earlier value. cards must hold at least four cards, because the flush check reads index 3,
	/// and it is modified.
	/// </summary>
	private static int CountCards(CountMove move, CardLibrary.CardCollection cards, PlayingCard topCard, bool isDealer, bool isCrib = false)
	{
		int result = 0;

		// Add 1 point if the Jack is the nob
		if (topCard != null)
		{
			// Only cards in hand are checked, since the top card is added later; each jack
			// matching the top card's suit scores 1.
			for (int i = 0; i < cards.Count; i++)
			{
				PlayingCard card = cards[i];
				if (card.Rank == 11 && card.Suit == topCard.Suit)
				{
					if (move != null)
					{
						var explanationMove = ExplanationMove.Get();
						explanationMove.Player = move.Player;
						explanationMove.Points = 1;
						explanationMove.Reason = "Jack is the nob";
						explanationMove.scoreAction = ScoreAction.Nob;
						explanationMove.Cards.Add(card);
						move.AddExplanation(explanationMove);
					}
					result++;
				}
			}
		}

		ExplanationMove explanation = ExplanationMove.Get();

		// Check for flush
		PlayingCard cardOne = cards[0];
		PlayingCardSuit suit = cardOne.Suit;
		explanation.Cards.Add(cardOne);

		for (int i = 1; i < 4; i++)
		{
			cardOne = cards[i];
			explanation.Cards.Add(cardOne);

			if (cardOne.Suit != suit)
			{
				break;
			}
			else
			{
				// 4 cards of one suit in hand, check the top card for the 5th
				if (i == 3)
				{
					// In a crib only a five-card flush scores; when a move is given, a four-card
					// one is still recorded with 0 points.
					if (isCrib)
					{
						if (topCard != null && topCard.Suit == suit)
						{
							if (move != null)
							{
								explanation.Player = move.Player;
								explanation.Points = 5;
								explanation.Reason = "5 card flush";
								explanation.scoreAction = ScoreAction.Flush5;
								move.AddExplanation(explanation);
								// Nulling the reference marks that the move now holds the
								// explanation, so the release below skips it.
								explanation = null;
							}
							result += 5;
						}
						else
						{
							//cribs get 0 for four card flush if top card not the same suit
							if (move != null)
							{
								explanation.Player = move.Player;
								explanation.Points = 0;
								explanation.Reason = "4 card flush in Crib";
								explanation.scoreAction = ScoreAction.Flush4;
								move.AddExplanation(explanation);
								explanation = null;
							}
						}
					}
					else
					{
						// A hand scores 4 for four matching suits, plus 1 when the top card
						// matches: 5 in all.
						result += 4;
						if (topCard != null && topCard.Suit == suit)
						{
							if (move != null)
							{
								explanation.Player = move.Player;
								explanation.Points = 5;
								explanation.Reason = "5 card flush";
								move.AddExplanation(explanation);
								explanation = null;
							}
							result++;
						}
						else
						{
							if (move != null)
							{
								explanation.Player = move.Player;
								explanation.Points = 4;
								explanation.Reason = "4 card flush";
								move.AddExplanation(explanation);
								explanation = null;
							}
						}
					}
				}
			}
		}

		// Releases the explanation when no flush was recorded, whether the suits broke early or
		// move is null.
		if (explanation != null)
		{
			explanation.Release();
		}

		// Temporarily add top card in to find pairs, series, etc. 
		if (topCard != null)
		{
			// cards is the copy from CountHand or CountCrib, so the caller's collection is
			// unaffected.
			cards.Add(topCard);
		}
		// Sorting by rank places equal ranks side by side, which both the pair scan and the run
		// scan rely on.
		cards.Sort(CardSort.RankSuit);

		// Check for pairs, triples and quads
		PlayingCard currentCard = cards[0];
		int repeatedCards = 1;
		int cardRank = currentCard.Rank;

		// Scores each block of equal ranks when it ends: a block of 2, 3 or 4 scores 2, 6 or 12.
		// Example: sorted 3, 5, 5, 9, K closes the 5, 5 block at i = 3, when the rank changes,
		// scoring 2.
		for (int i = 1; i < cards.Count; i++)
		{
			currentCard = cards[i];
			if (currentCard.Rank == cardRank)
			{
				repeatedCards++;
			}

			// count last item in list 
			if (currentCard.Rank != cardRank || i == cards.Count - 1)
			{
				// When the final card completes the block, stepping i past the end lets cards[i -
				// 1] and earlier index the block's cards as in the rank-change case; the loop then
				// exits.
				if (i == cards.Count - 1 && currentCard.Rank == cardRank)
				{
					i++;
				}

				if (repeatedCards == 2)
				{
					if (move != null)
					{
						var explanationMove = ExplanationMove.Get();
						explanationMove.Player = move.Player;
						explanationMove.Points = 2;
						explanationMove.Reason = "Pair of " + GetNameForCard(cards[i - 1]);
						explanationMove.Cards.Add(cards[i - 2]);
						explanationMove.Cards.Add(cards[i - 1]);
						explanationMove.scoreAction = ScoreAction.Pair;
						move.AddExplanation(explanationMove);
					}
					result += 2;
				}
				else if (repeatedCards == 3)
				{
					if (move != null)
					{
						var explanationMove = ExplanationMove.Get();
						explanationMove.Player = move.Player;
						explanationMove.Points = 6;
						explanationMove.Reason = "Triple of " + GetNameForCard(cards[i - 1]);
						explanationMove.Cards.Add(cards[i - 3]);
						explanationMove.Cards.Add(cards[i - 2]);
						explanationMove.Cards.Add(cards[i - 1]);
						explanationMove.scoreAction = ScoreAction.Triple;
						move.AddExplanation(explanationMove);
					}
					result += 6;
				}
				else if (repeatedCards == 4)
				{
					if (move != null)
					{
						var explanationMove = ExplanationMove.Get();
						explanationMove.Player = move.Player;
						explanationMove.Points = 12;
						explanationMove.Reason = "Quad of " + GetNameForCard(cards[i - 1]);
						explanationMove.Cards.Add(cards[i - 4]);
						explanationMove.Cards.Add(cards[i - 3]);
						explanationMove.Cards.Add(cards[i - 2]);
						explanationMove.Cards.Add(cards[i - 1]);
						explanationMove.scoreAction = ScoreAction.Quad;
						move.AddExplanation(explanationMove);
					}
					result += 12;
				}
				repeatedCards = 1;
				// Starts the next block at the card that ended the previous one.
				cardRank = currentCard.Rank;
			}
		}

		// Check for series
		PlayingCard lastCard = cards[0];
		int lastCardRank = lastCard.Rank;
		int multiplesCount = 1;
		int chainCounter = 1;
		int multiples = 1;
		int matchIndex = 0;

		var cardArr = new CardCollection[cards.Count];
		for (int i = 0; i < cards.Count; i++)
		{
			cardArr[i] = CardCollection.Get();
		}

		cardArr[0].Add(lastCard);
		for (int i = 1; i < cards.Count; i++)
		{
			lastCard = cards[i];

			// A repeated rank widens the chain without lengthening it.
			if (lastCard.Rank == lastCardRank)
			{
				cardArr[matchIndex].Add(lastCard);
				multiplesCount++;
			}
			else if (lastCard.Rank == lastCardRank + 1)
			{
				matchIndex++;
				cardArr[matchIndex].Add(lastCard);
				// Folds the previous rank's copies into the product. Example: 3, 3, 4, 4, 5
				// reaches the 5 with multiples 4 and chainCounter 3, scoring 3 × 4 = 12 as four
				// runs of three.
				multiples *= multiplesCount;
				chainCounter++;
				lastCardRank = lastCard.Rank;
				multiplesCount = 1;
			}
			else
			{
				// end of chain count points
				if (chainCounter >= 3)
				{
					var explanationMoves = new List<ExplanationMove>();

					bool checkSecondDuplicate = false;
					if (move != null)
					{
						// One explanation per distinct run; with at most five cards the product is
						// at most 4.
						for (int j = 0; j < (multiples * multiplesCount); j++)
						{
							var explanationMove = ExplanationMove.Get();
							explanationMove.Player = move.Player;
							explanationMove.Points = chainCounter;
							explanationMove.Reason = chainCounter + " points for a series of " + chainCounter + ".";
							explanationMove.scoreAction = ScoreActionForSeriesCount(chainCounter);
							explanationMoves.Add(explanationMove);
						}
						// Walks the rank slots from lowest to highest; matchIndex - j runs from 0
						// up to matchIndex, because matchIndex equals chainCounter - 1 within a
						// chain.
						for (int j = chainCounter - 1; j >= 0; j--)
						{
							// A single-card rank belongs to every run.
							if (cardArr[matchIndex - j].Count == 1)
							{
								for (int k = 0; k < multiples * multiplesCount; k++)
								{
									var explanationMove = explanationMoves[k];
									explanationMove.Cards.Add(cardArr[matchIndex - j][0]);
								}
							}
							else if (cardArr[matchIndex - j].Count == 2)
							{
								//Double series: AAABB can be made into two different
								//3 card series.
								if (checkSecondDuplicate && (multiples * multiplesCount == 4))
								{
									//everything gets added the 2nd time around
									for (int k = 0; k < multiples * multiplesCount; k++)
									{
										// A second doubled rank, with four runs, gives copy a to
										// runs 0 and 1 and copy b to runs 2 and 3. Combined with
										// the first doubled rank's a, b, a, b pattern, this keeps
										// all four runs distinct. Example: 3, 3, 4, 4, 5 yields
										// (3a, 4a, 5), (3b, 4a, 5), (3a, 4b, 5), (3b, 4b, 5).
										int offset = 0;
										if (k == 2 || k == 3)
										{
											offset = 1;
										}

										var explanationMove = explanationMoves[k];
										explanationMove.Cards.Add(cardArr[matchIndex - j][offset]);
									}
								}
								else
								{
									// The first doubled rank alternates its copies across the runs
									// as a, b, a, b, then flags that a doubled rank has been
									// placed.
									for (int k = 0; k < multiples * multiplesCount; k++)
									{
										var explanationMove = explanationMoves[k];
										explanationMove.Cards.Add(cardArr[matchIndex - j][k % 2]);
									}
									checkSecondDuplicate = true;
								}

							}
							else
							{
								// A tripled rank gives copy k to run k, one copy for each of its
								// three runs.
								for (int k = 0; k < multiples * multiplesCount; k++)
								{
									var explanationMove = explanationMoves[k];
									explanationMove.Cards.Add(cardArr[matchIndex - j][k]);
								}
							}
						}
						// Hands every built explanation to the move, which then holds them.
						for (int k = 0; k < multiples * multiplesCount; k++)
						{
							var explanationMove = explanationMoves[k];
							move.AddExplanation(explanationMove);
						}
					}

					result += (chainCounter * multiples * multiplesCount);
				}

				// Reset for next series (could be part of a multiple series with gaps though)
				matchIndex = 0;
				for (int i2 = 0; i2 < cardArr.Length; i2++)
				{
					cardArr[i2].Clear();
				}
				cardArr[matchIndex].Add(lastCard);
				lastCardRank = lastCard.Rank;
				multiplesCount = 1;
				chainCounter = 1;
				multiples = 1;
			}
		}

		// Check if last series needs to be counted
		if (chainCounter >= 3)
		{
			List<ExplanationMove> explanationMoves = new List<ExplanationMove>();
			bool checkSecondDuplicate = false;
			if (move != null)
			{
				for (int k = 0; k < (multiples * multiplesCount); k++)
				{
					var explanationMove = ExplanationMove.Get();
					explanationMove.Player = move.Player;
					explanationMove.Points = chainCounter;
					explanationMove.Reason = chainCounter + " points for a series of " + chainCounter + ".";
					explanationMove.scoreAction = ScoreActionForSeriesCount(chainCounter);
					explanationMoves.Add(explanationMove);
				}
				// Builds each run's cards exactly as in the gap case above.
				for (int j = chainCounter - 1; j >= 0; j--)
				{
					if (cardArr[matchIndex - j].Count == 1)
					{
						for (int k = 0; k < multiples * multiplesCount; k++)
						{
							var explanationMove = explanationMoves[k];
							explanationMove.Cards.Add(cardArr[matchIndex - j][0]);
						}
					}
					else if (cardArr[matchIndex - j].Count == 2)
					{
						//Double series: AAABB can be made into two different
						//3 card series.
						if (checkSecondDuplicate && (multiples * multiplesCount == 4))
						{
							//everything gets added the 2nd time around
							for (int k = 0; k < multiples * multiplesCount; k++)
							{
								int offset = 0;
								if (k == 2 || k == 3)
								{
									offset = 1;
								}

								var explanationMove = explanationMoves[k];
								explanationMove.Cards.Add(cardArr[matchIndex - j][offset]);
							}
						}
						else
						{
							for (int k = 0; k < multiples * multiplesCount; k++)
							{
								var explanationMove = explanationMoves[k];
								explanationMove.Cards.Add(cardArr[matchIndex - j][k % 2]);
							}
							checkSecondDuplicate = true;
						}
					}
					else
					{
						for (int k = 0; k < multiples * multiplesCount; k++)
						{
							var explanationMove = explanationMoves[k];
							explanationMove.Cards.Add(cardArr[matchIndex - j][k]);
						}
					}

				}
				for (int k = 0; k < multiples * multiplesCount; k++)
				{
					var explanationMove = explanationMoves[k];
					move.AddExplanation(explanationMove);
				}
			}
			result += (chainCounter * multiples * multiplesCount);
		}

		// The rank slots are released only after the final chain is scored, since that scoring
		// still reads them.
		for (int i = 0; i < cardArr.Length; i++)
		{
			cardArr[i].Release();
		}

		// Check for 15's
		int total = 0;
		for (int i = 0; i < cards.Count; i++)
		{
			PlayingCard card = cards[i];
			if (card.Rank > 10)
			{
				total += 10;
			}
			else
			{
				total += card.Rank;
			}
		}

		if (total == 15)
		{
			if (move != null)
			{
				var explanationMove = ExplanationMove.Get();
				explanationMove.Player = move.Player;
				explanationMove.Points = 2;
				explanationMove.Reason = "2 points for 15.";
				explanationMove.scoreAction = ScoreAction.Fifteen;
				for (int i = 0; i < cards.Count; i++)
				{
					explanationMove.Cards.Add(cards[i]);
				}
				move.AddExplanation(explanationMove);
			}

			result += 2;
		}


		// Each card left out in turn: the four-card sums of a five-card show, or the three-card
		// sums of a four-card hand without a top card.
		for (int i = 0; i < cards.Count; i++)
		{
			// Each omitted card gets a fresh explanation collecting the remaining cards; it is
			// released unless handed to the move.
			var explanationMove = ExplanationMove.Get();
			total = 0;
			for (int j = 0; j < cards.Count; j++)
			{
				PlayingCard card = cards[j];
				if (j != i)
				{
					if (card.Rank > 10)
					{
						total += 10;
					}
					else
					{
						total += card.Rank;
					}
					explanationMove.Cards.Add(card);
				}
			}

			if (total == 15)
			{
				result += 2;

				if (move != null)
				{
					explanationMove.Points = 2;
					explanationMove.Reason = "2 points for 15.";
					explanationMove.Player = move.Player;
					explanationMove.scoreAction = ScoreAction.Fifteen;
					move.AddExplanation(explanationMove);
					explanationMove = null;
				}
			}

			if (explanationMove != null)
			{
				explanationMove.Release();
			}
		}

		// Each of the 10 index pairs splits five cards into a pair and its remaining three, so
		// every two- and three-card subset is tested exactly once. Four cards have their threes
		// summed above, and each pair's remainder is another pair, so only the pair is counted.
		for (int i = 0; i < 4; i++)
		{
			// With four cards there is no index 4. Pairs with j = 4 then put one card in A, whose
			// value of at most 10 never makes 15, and three in B, which the Count == 5 test skips.
			for (int j = i + 1; j < 5;j ++)
			{
				int totalA = 0;
				int totalB = 0;
				var explanationMoveA = ExplanationMove.Get();
				var explanationMoveB = ExplanationMove.Get();
				for (var k = 0; k < cards.Count; k++)
				{
					var card = cards[k];
					if (k == i || k == j)
					{
						if (card.Rank > 10)
						{
							totalA += 10;
						}
						else
						{
							totalA += card.Rank;
						}
						explanationMoveA.Cards.Add(card);
					}
					else
					{
						if (card.Rank > 10)
						{
							totalB += 10;
						}
						else
						{
							totalB += card.Rank;
						}
						explanationMoveB.Cards.Add(card);
					}
				}

				if (totalA == 15)
				{
					if (move != null)
					{
						explanationMoveA.Player = move.Player;
						explanationMoveA.Points = 2;
						explanationMoveA.Reason = "2 points for 15.";
						explanationMoveA.scoreAction = ScoreAction.Fifteen;
						move.AddExplanation(explanationMoveA);
						explanationMoveA = null;
					}
					result += 2;
				}
				if (totalB == 15 && cards.Count == 5)
				{
					if (move != null)
					{
						explanationMoveB.Player = move.Player;
						explanationMoveB.Points = 2;
						explanationMoveB.Reason = "2 points for 15.";
						explanationMoveB.scoreAction = ScoreAction.Fifteen;
						move.AddExplanation(explanationMoveB);
						explanationMoveB = null;
					}
					result += 2;
				}
				if (explanationMoveA != null)
				{
					explanationMoveA.Release();
				}
				if (explanationMoveB != null)
				{
					explanationMoveB.Release();
				}
			}
		}

		if (move != null)
		{
			move.Points = result;
		}

		return result;
	}

	/// <summary>
	/// Deals the top card once from the caller's deck. It then keeps returning the hand to the
	/// deck, shuffling and dealing dealCount cards until filter accepts the hand with that top
	/// card. The deck ends shuffled and without the dealt cards. There is no attempt limit, so
	/// filter must accept some possible deal.
	/// </summary>
	public static GoldenHandMove CreateGoldenHandMove(int dealCount, CardCollection deck, Func<CardCollection, PlayingCard, bool> filter)
	{
		var move = new GoldenHandMove();

		move.newDeck = deck;

		move.newHand = CardCollection.Get();

		move.topCard = move.newDeck.DealCard();

		do
		{
			// Returns the rejected hand before reshuffling, so each attempt deals from the whole
			// remaining deck; on the first pass the hand is empty.
			move.newDeck.Add(move.newHand);
			move.newDeck.Shuffle();
			move.newHand.Clear();
			for (int i = 0; i < dealCount; i++)
			{
				move.newHand.Add(move.newDeck.DealCard());
			}
		}
		while (filter(move.newHand, move.topCard) == false);

		move.topCard.isGolden = true;
		foreach (var card in move.newHand)
		{
			card.isGolden = true;
		}

		return move;
	}

	/// <summary>
	/// Like CreateGoldenHandMove, but the top card comes from the caller and is neither dealt from
	/// the deck nor marked golden.
	/// </summary>
	public static GoldenHandPlayMove CreateGoldenHandPlayMove(int dealCount, PlayingCard topCard, CardCollection deck, Func<CardCollection, PlayingCard, bool> filter)
	{
		var move = new GoldenHandPlayMove();

		move.newDeck = deck;

		move.newHand = CardCollection.Get();

		do
		{
			move.newDeck.Add(move.newHand);
			move.newDeck.Shuffle();
			move.newHand.Clear();
			for (int i = 0; i < dealCount; i++)
			{
				move.newHand.Add(move.newDeck.DealCard());
			}
		}
		while (filter(move.newHand, topCard) == false);

		foreach (var card in move.newHand)
		{
			card.isGolden = true;
		}

		return move;
	}

	/// <summary>
	/// Recursively collects every count-card subset of cards from index position onward. Starting
	/// each recursion at i + 1 keeps indices rising, so each subset appears once, in one order. A
	/// finished combo is copied because currentCombo changes again as the recursion backtracks.
	/// Example: five cards with count 4 give 5 combos.
	/// </summary>
	static void BuildCombinations(CardCollection cards, CardCollection currentCombo, List<CardCollection> combos, int count, int position)
	{
		if (count == 0)
		{
			combos.Add(currentCombo.Copy());
		}
		else
		{
			for (int i = position; i < cards.Count; i++)
			{
				PlayingCard card = cards[i];
				currentCombo.Add(card);
				BuildCombinations(cards, currentCombo, combos, count - 1, i + 1);
				currentCombo.Remove(card);
			}
		}
	}


	/// <summary>
	/// Returns the best score that any four cards make alone, with no top card, no move and hand
	/// flush rules. Example: six cards give 15 combos. Fewer than four cards yield no combos and 0.
	/// </summary>
	public static int BestOfFourCount(CardCollection cards, PlayingCard topCard = null)
	{
		var combos = new List<CardCollection>();
		var currentCombo = CardCollection.Get();
		BuildCombinations(cards.Copy(), currentCombo, combos, 4, 0);
		currentCombo.Release();
		int bestCount = 0;
		for (int i = 0; i < combos.Count; i++)
		{
			var combo = combos[i];
			bestCount = Mathf.Max(bestCount, CountHand(null, combo, null, false));
		}

		return bestCount;
	}
}
