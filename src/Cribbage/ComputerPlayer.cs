/*
 * Chooses moves for a computer cribbage opponent, with behaviour scaled by an integer difficulty
 * compared against ComputerThinkLevel values. GetBestMove dispatches on the board's stage. Most
 * stages take a ready-made move from the board, discards go through ComputeDiscardMove, and card
 * play scores each legal CardMove with ScoreMove, then picks at random among the top scorers.
 * ComputeMove raises the Move event with the result, so a handler must be attached before it is
 * called. GetMistake separately decides, by difficulty and a random roll, how many points to miss.
 */
using System.Collections.Generic;
using UnityEngine;
using CardLibrary;
using Newtonsoft.Json;

namespace Cribbage
{
[JsonObject(MemberSerialization.OptIn)]
public class ComputerPlayer
{
	[JsonProperty]
	int difficultyLevel;

	[JsonConstructor]
	protected ComputerPlayer () {
		difficultyLevel = 1;
	}

	/// <summary>
	/// Muggins boards get the ComputerPlayerMuggins subclass through PlayerForBoard; other modes
	/// use this class directly.
	/// </summary>
	protected ComputerPlayer (GameBoard board) {
		
		difficultyLevel = board.Configuration.Difficulty;
	}
	
	public event MakeMoveEventHandler Move;

	public int DifficultyLevel {
		get { return difficultyLevel; }
		set { difficultyLevel = value; }
	}

	public static ComputerPlayer PlayerForBoard(GameBoard board) {
		if (board.Configuration.GameMode == GameMode.Muggins) {
			return new ComputerPlayerMuggins(board);
		}
		return new ComputerPlayer(board);
	}

	/// <summary>
	/// Gives each card a score and discards the lowest: the two lowest for two players, or the
	/// single lowest otherwise. A higher score therefore means the card is more worth keeping.
	/// </summary>
	public DiscardMove ComputeDiscardMove(GameBoard board) {
		int player = board.CurrentPlayer;
		// Sized for at most six cards in hand.
		int[] discardScores = new int[6];
		
		DiscardMove move = new DiscardMove();
		move.Player = player;

		// Works on a copy, so adding the crib card below leaves the board's hand untouched.
		CardCollection hand = board.GetHand(player).Copy();
		
		// In a two-player game with fewer than six cards, the crib's last card joins the copy so
		// scoring sees six cards.
		if (hand.Count < 6 && board.Configuration.PlayerCount == 2) {
			PlayingCard card = board.CribCards.LastCard; 
			hand.Add(card);
		}
		
		bool has5 = false;
		
		for (int i=0;i < hand.Count;i++) {
			PlayingCard card = hand[i];
			
			if (card.Rank == 5) {
				has5 = true;
			}
		}
		
		for (int i=0;i < hand.Count;i++) {
			discardScores[i] = 0;
			PlayingCard cardDiscard = hand[i];
			
			// Stupid marks only 5s as keepers and leaves every other card at 0.
			if (difficultyLevel == (int)ComputerThinkLevel.Stupid) {
				if (cardDiscard.Rank == 5) {
					discardScores[i] = 100;
				}
				continue;
			}

			//Very basic, points cards, 15's, and 5's and pairs
			if (difficultyLevel <= (int)ComputerThinkLevel.Advanced) {
				if (cardDiscard.Rank == 5) {
					discardScores[i] = 100; 
				}

				for (int j=0;j < hand.Count;j++) {
					PlayingCard otherCard = hand[j];

					if (j != i) {
						if (cardDiscard.Rank >= 10 && otherCard.Rank == 5) {
							discardScores[i] += 10;
						}

						if (cardDiscard.Rank == otherCard.Rank) {
							discardScores[i] += 5;
						}
					}
				}
			}
			
			//Additionally uses runs
			if (
				difficultyLevel == (int)ComputerThinkLevel.Intermediate || 
				difficultyLevel == (int)ComputerThinkLevel.Advanced) 
			{
				bool discardRuns = true;

				if (difficultyLevel == (int)ComputerThinkLevel.Intermediate) {
					// Intermediate counts neighbouring ranks on only half of its hands;
					// Random.value lies in [0,1].
					discardRuns = UnityEngine.Random.value <= 0.5f;
				}

				if (discardRuns) {
					for (int j=0;j < hand.Count;j++) {
						PlayingCard otherCard = hand[j];

						//If we are looking at a card that isn't the card we are computing the
						//Score for
						if (j != i) {
							if (cardDiscard.Rank == otherCard.Rank + 1 || otherCard.Rank == cardDiscard.Rank + 1) {
								discardScores[i] += 5;
							}
						}
					}
				}
			}
			
			// Expert and above replace the score outright. They count the hand left without card
			// i, and subtracting from 29 makes a stronger remaining hand give card i a lower
			// score, so card i is more likely to go. The small bonuses after that make 5s, jacks
			// and ten-cards alongside a 5 slightly harder to discard.
			if (difficultyLevel >= (int)ComputerThinkLevel.Expert) {
				var hypoHand = CardCollection.Get();
				
				//build the hypothetical 4 card cribbage hand we will count
				for (int j=0;j < hand.Count;j++) {
					if (j != i) {
						var card = hand[j];
						hypoHand.Add (card);
					}
				}
				
				discardScores[i] = -CountingUtilities.CountHand(null, hypoHand, board.TopCard, board.CurrentPlayer == board.DealerId) + 29;
				
				
				if (cardDiscard.Rank == 5) {
					discardScores[i] += 2;
				}
				
				if (cardDiscard.Rank == 11) {
					discardScores[i] += 1;
				}
				
				if (cardDiscard.Rank >= 10 && has5) {
					discardScores[i] += 1;
				}
				
				hypoHand.Release();
			}
		}
		
		// Keeps the two lowest scores, starting from cards 0 and 1 and scanning from index 2. With
		// scores [10,20,5,15,30,8], index 2 takes first place and demotes index 0 to second, then
		// index 5 (8) replaces index 0, so the discards are indices 2 and 5.
		int findMin1 = 0;
		int findMin2 = 1;
		
		int foundMin1 = discardScores[0];
		int foundMin2 = discardScores[1];
		
		// At Master and above, the player who owns the crib applies the hand patterns below.
		// Otherwise, cards ranked 5 are skipped by the scan.
		if (difficultyLevel >= (int)ComputerThinkLevel.Master) {
			if (player == board.CribPlayer) {
				// r counts cards per rank 1–9, with every rank of 10 or more counted in slot 10; s
				// holds the last hand index seen for each slot.
				int[] r = new int[11];
				int[] s = new int[11];
				
				
				for (int i=0;i < 11;i++) {
					r[i] = 0;
				}
				
				for (int i=0;i < hand.Count;i++) {
					PlayingCard card = hand[i];
					if (card.Rank < 10) {
						s[card.Rank] = i;
						r[card.Rank]++;
					}
					else {
						s[10] = i;
						r[10]++;
					}
				}
				
				for (int i=2;i < hand.Count;i++) {
					if (discardScores[i] < foundMin1) {
						if (findMin1 >= 0 && discardScores[findMin1] < foundMin2) {
							foundMin2 = discardScores[findMin1];
							findMin2 = findMin1;
						}
						foundMin1 = discardScores[i];
						findMin1 = i;
					}
					else if (discardScores[i] < foundMin2)
					{
						foundMin2 = discardScores[i];
						findMin2 = i;
					}
				}
				
				bool discardFound = false;
				
				// With a lone 5, no ten-count card, and a 4 or 6 missing, ThreeTimeWinner throws
				// its 5 as the second discard.
				if (r[5] == 1 && r[10] == 0) {
					if (r[4] == 0 || r[6] == 0) {
						if (difficultyLevel == (int)ComputerThinkLevel.ThreeTimeWinner) {
							findMin2 = s[5];
							discardFound = true;
						}
					}
				}
				
				// A lone 5 and a lone ten-count card, with a 4 or 6 missing, go together into the
				// crib.
				if (!discardFound && r[5] == 1 && r[10] == 1) {
					if (r[4] == 0 || r[6] == 0) {
						findMin1 = s[5];
						findMin2 = s[10];
						discardFound = true;
					}
				}
				
				// A lone 7 and 8 with no 6 or 9 are discarded together, at ThreeTimeWinner only.
				if (!discardFound && r[7] == 1 && r[8] == 1 && r[6] == 0 && r[9] == 0 &&
				    difficultyLevel == (int)ComputerThinkLevel.ThreeTimeWinner) 
				{
					findMin1 = s[7];
					findMin2 = s[8];
					discardFound = true;
				}
				
				// A 6 and a 9 are discarded together when a 7 or 8 is missing and a 4 or 5 is
				// missing.
				if (!discardFound && r[6] == 1 && r[9] == 1) {
					if (r[7] == 0 || r[8] == 0) {
						if (r[4] == 0 || r[5] == 0) {
							findMin1 = s[6];
							findMin2 = s[9];
							discardFound = true;
						}
					}
				}
				
				// If the two picks differ in value and one of them is half of a pair, the other
				// pick is swapped for that card's partner, so the pair leaves together. Ten-count
				// cards share slot 10, so a partner of the same rank may not be found, and the
				// pick then stays.
				if (!discardFound && difficultyLevel == (int)ComputerThinkLevel.ThreeTimeWinner) {
					PlayingCard cardMin1 = hand[findMin1];
					PlayingCard cardMin2 = hand[findMin2];
					
					int trueValueCardMin1 = cardMin1.Rank;
					if (trueValueCardMin1 > 10) {
						trueValueCardMin1 = 10;
					}
					
					int trueValueCardMin2 = cardMin2.Rank;
					if (trueValueCardMin2 > 10) {
						trueValueCardMin2 = 10;
					}
					
					if (trueValueCardMin1 != trueValueCardMin2) {
						if (r[trueValueCardMin1] == 2) {
							for (int i=0;i < hand.Count;i++) {
								PlayingCard trueCard = hand[i];
								if (i != findMin1) {
									if (trueCard.Rank == cardMin1.Rank) {
										findMin2 = i;
									}
								}
							}
						}
						else if (r[trueValueCardMin2] == 2) {
							for (int i=0;i < hand.Count;i++) {
								PlayingCard trueCard = hand[i];
								if (i != findMin2) {
									if (trueCard.Rank == cardMin2.Rank) {
										findMin1 = i;
									}
								}
							}
						}
					}
				}
			}
			else {
				for (int i=2;i < hand.Count;i++) {
					PlayingCard cardDiscard = hand[i];
					if (discardScores[i] < foundMin1 && cardDiscard.Rank != 5)
					{
						if (findMin1 >= 0 && discardScores[findMin1] < foundMin2) {
							foundMin2 = discardScores[findMin1];
							findMin2 = findMin1;
						}
						foundMin1 = discardScores[i];
						findMin1 = i;
					}
					else if (discardScores[i] < foundMin2 && cardDiscard.Rank != 5)
					{
						foundMin2 = discardScores[i];
						findMin2 = i;
					}
				}
			}
		}
		else {
			for (int i=2;i < hand.Count;i++) {
				if (discardScores[i] < foundMin1) {
					if (findMin1 >= 0 && discardScores[findMin1] < foundMin2) {
						foundMin2 = discardScores[findMin1];
						findMin2 = findMin1;
					}
					foundMin1 = discardScores[i];
					findMin1 = i;
				}
				else if (discardScores[i] < foundMin2)
				{
					foundMin2 = discardScores[i];
					findMin2 = i;
				}
			}
		}
		
		// Two-player games discard two distinct cards; if both indices land on the same card, the
		// second falls back to index 0, or to 1 when the first is 0.
		if (board.Configuration.PlayerCount == 2) {
			if (findMin1 < 0) {
				findMin1 = 0;
			}
			if (findMin2 < 0 || findMin2 == findMin1) {
				findMin2 = 0;
				if (findMin2 == findMin1) {
					findMin2 = 1;
				}
			}
			
			move.FirstCard = hand[findMin1];
			move.SecondCard = hand[findMin2];
		}
		else {
			if (findMin1 < 0) {
				findMin1 = 0;
			}

			move.FirstCard = hand[findMin1]; 
		}
		
		return move;
	}
	
	public void ComputeMove (GameBoard board)
	{
		var move = GetBestMove(board);
		
		Move(this, move);
	}
	
	public virtual Move GetBestMove(GameBoard board)
	{
		// At Master and above, a random cut that beats a first cut above 4 is redrawn from ranks 1
		// to one below it 10% of the time (rolls 90–99). This needs at least one initial cut
		// already made.
		if (board.Stage == GameStage.CutForDealer) {
			CutMove move = board.GetRandomCutMove();
			
			int firstCutRank = board.InitialCutMoves[0].Card.Rank;

			if (difficultyLevel >= (int)ComputerThinkLevel.Master && move.Card.Rank > firstCutRank && firstCutRank > 4 && UnityEngine.Random.Range(0, 100) >= 90)
			{
				move = board.GetRandomCutMoveInRange(1, firstCutRank - 1);
			}
			return move;
		}
        else if (board.Stage == GameStage.Discard) {
            return ComputeDiscardMove(board);
        }
		else if (board.Stage == GameStage.CardDeal) {
            return board.GetDealMove();
        }
		else if (board.Stage == GameStage.NoMoves) {
            return board.GetCardPlayEndMove();
        }
		else if (board.Stage == GameStage.CutDeck) {
            return board.GetCutDeckMove();
        }
		else if (board.Stage == GameStage.CountCards) {
            return board.CountCards(board.CurrentPlayer, false);
        }
		else if (board.Stage == GameStage.CountCrib) {
            return board.CountCards(board.CurrentPlayer, false);
        }
		else if (board.Stage == GameStage.PlayCards) {
			// Ties for the best score are collected and one is chosen at random. With no possible
			// moves, execution falls through to return null.
			var possibleMoves = board.GetPossibleMoves();
			
			if (possibleMoves.Count == 1) {
				return possibleMoves[0] as CardMove;
			}
			//We need to compute the best move
			else if (possibleMoves.Count > 0) {
				List<CardMove> moves = new List<CardMove>();
				
				CardMove move = possibleMoves[0] as CardMove;
				
				int moveScore = ScoreMove(board, move);
				
				moves.Add(move);
				
				for (int i=1;i < possibleMoves.Count;i++) {
					CardMove currentMove = possibleMoves[i] as CardMove;
					int currentScore = ScoreMove(board, currentMove);
					
					if (currentScore == moveScore) {
						moves.Add(currentMove);
					}
					else if (currentScore > moveScore) {
						moveScore = currentScore;
						moves.Clear();
						moves.Add(currentMove);
					}
				}
				
				if (moves.Count == 1) {
					move = moves[0];
				}
				else {
					move = moves[UnityEngine.Random.Range(0, moves.Count)];
				}
				 
				return move;
			}
		}
		else {
			Debug.Log("No move for " + board.Stage);
		}
		
		return null;
	}
	
	/// <summary>
	/// Rates one card play by the running total it would make, with face cards counted as 10: a
	/// king on 5 gives 15.
	/// </summary>
	int ScoreMove(GameBoard board, CardMove move) {
		int score = 0;

		int newTotal = board.CurrentTotal;

		if (move.Card.Rank >= 10) {
			newTotal += 10;
		}
		else {
			newTotal += move.Card.Rank;
		}


		// Stupid returns early, adding 50 on half the plays that reach 5 or 21; other levels add
		// 100 for reaching 15 or 31.
		if (difficultyLevel == (int)ComputerThinkLevel.Stupid)
		{
			if (newTotal == 5 || newTotal == 21) {
				if (UnityEngine.Random.value <= 0.50f) {
					score += 50;
				}
			}
			return score;
		}
		else {
			if (newTotal == 15 || newTotal == 31)
			{
				score += 100;
			}
		}
		
		// Lead card rules for Master and above: a 4 gains, a 5 loses, and a jack loses. An ace
		// gains when it is the only unplayed ace. Otherwise, holding two unplayed cards of the
		// lead's rank that both fit under 31 gains 100. These loops read four hand slots, so the
		// hand must hold at least four cards.
		if (board.DiscardPile.Count == 0 && difficultyLevel >= (int)ComputerThinkLevel.Master) {
			if (move.Card.Rank == 4 && difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner) {
				score += 100;
			}
			else if (move.Card.Rank == 5) {
				score -= 100;
			}
			else if (move.Card.Rank == 11 && difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner) {
				score -= 50;
			}
			else if (move.Card.Rank == 1 && difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner) {
				int aceCount = 0;				
				var playerHand = board.GetHand(move.Player);
				for (int i=0;i < 4;i++) {
					PlayingCard tempCard = playerHand[i];
					
					if (!tempCard.Played && tempCard.Rank == 1) {
						aceCount++;
					}
				}
				if (aceCount == 1) {
					score += 50;
				}
			}
			else {
				int moveCount = 0;
				
				var playerHand = board.GetHand(move.Player);
				for (int i=0;i < 4;i++) {
					PlayingCard card = playerHand[i];
					
					if (!card.Played && card.Rank == move.Card.Rank) {
						moveCount++;
					}
				}
				
				int trueValue = move.Card.Rank;
				if (trueValue > 10) {
					trueValue = 10;
				}
				
				if (moveCount >= 2 && board.CurrentTotal + (trueValue * 2) <= 31) {
					score += 100;
				}
			}
		}
		else {
			// After a single card on the pile, ThreeTimeWinner penalises answers to totals of 6, 5
			// or 4. Playing a 5 on 5 costs 300 when the next player, wrapping past the last index
			// to 0, still holds unplayed cards.
			if (difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner) {
				if (board.CurrentTotal == 6 && board.DiscardPile.Count == 1 && difficultyLevel >= (int)ComputerThinkLevel.Master) {
					if (move.Card.Rank == 5 || move.Card.Rank == 4) {
						score -= 150;
					}
				}
				else if (board.CurrentTotal == 5 && board.DiscardPile.Count == 1 && difficultyLevel >= (int)ComputerThinkLevel.Master) {
					if (move.Card.Rank == 6 || move.Card.Rank == 4) {
						score -= 150;
					}
					else if (move.Card.Rank == 5) {
						int checkNext = move.Player + 1;
						if (checkNext >= board.Configuration.PlayerCount) {
							checkNext = 0;
						}
						
						var checkHand = board.GetHand(checkNext);
						
						int checkUsed = 0;
						for (int i=0;i < checkHand.Count;i++) {
							var checkCard = checkHand[i];
							if (checkCard.Played) {
								checkUsed++;
							}
						}
						
						if (checkUsed != checkHand.Count) {
							score -= 300;
						}
					}
				}
				else if (board.CurrentTotal == 4 && board.DiscardPile.Count == 1 && difficultyLevel >= (int)ComputerThinkLevel.Master) {
					if (move.Card.Rank == 6 || move.Card.Rank == 5) {
						score -= 150;
					}
				}
			}
				
			// Matching the top card's rank earns 100. At ThreeTimeWinner a third in a row earns
			// 100 more, and a fourth adds 1000. Master, when still under 200, loses 150 if a
			// second card of this value would still fit under 31.
			if (difficultyLevel >= (int)ComputerThinkLevel.Intermediate) {
				if (board.DiscardPile.Count > 0) {
					PlayingCard cardDiscard = board.DiscardPile.LastCard;
					
					if (cardDiscard != null) {
						if (cardDiscard.Rank == move.Card.Rank) {
							score += 100;
						}
						
						if (difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner && board.DiscardPile.Count >= 2 && cardDiscard.Rank == move.Card.Rank) {
							var beforeTopCard = board.DiscardPile[board.DiscardPile.Count - 2];
							
							if (beforeTopCard.Rank == move.Card.Rank) {
								
								if (board.DiscardPile.Count >= 3) {
									var thirdBeforeTopCard = board.DiscardPile[board.DiscardPile.Count - 3];
									
									if (thirdBeforeTopCard.Rank == move.Card.Rank) {
										score += 1000;
									}
									
								}
								
								score += 100;
							}
						}
					
						if (difficultyLevel >= (int)ComputerThinkLevel.Master && score < 200) {
							
							int trueValue = move.Card.Rank;
							if (trueValue > 10) {
								trueValue = 10;
							}
							
							if (board.CurrentTotal + (trueValue * 2) <= 31) {
								score -= 150;
							}
						}
					}					
				}
				
				if (newTotal == 5 || newTotal == 21) {
					score -= 100;
				}
				
				
				if (newTotal == 26 && difficultyLevel >= (int)ComputerThinkLevel.Master) {
					score -= 100;
				}
			}
			
			// Expert checks whether this card and the top two pile cards form a run once sorted.
			// For a pile ending 4,6 and a played 5, the sorted cards 4,5,6 step by one at i=1 and
			// i=2, which adds 150.
			if (difficultyLevel >= (int)ComputerThinkLevel.Expert)
			{
				if (board.DiscardPile.Count >= 2) {
					var hand = CardCollection.Get();
					hand.Add(move.Card);
					hand.Add(board.DiscardPile.LastCard);
					hand.Add(board.DiscardPile[board.DiscardPile.Count - 2]);
					hand.Sort(CardSort.RankSuit);
					
					PlayingCard firstCard = hand[0];
					int nextCard = firstCard.Rank;
					for (int i=1;i < 3;i++) {
						firstCard = hand[i];
						if (firstCard.Rank == nextCard + 1) {
							nextCard = firstCard.Rank;
							if (i == 2) {
								score += 150;
							}
						}
						else {
							break;
						}
					}
					hand.Release();
				}
				
				// A play that pushes the total past 28 with nothing else in its favour gets a
				// small positive score.
				if (newTotal > 28 && score == 0) {
					score = 10;
				}
				
				// Master and above reach here only with a non-empty pile, so LastCard is not null;
				// ranks one or two from the top card lose 50.
				if (score == 0 && difficultyLevel >= (int)ComputerThinkLevel.Master) {
					var card = board.DiscardPile.LastCard;
					
					int diff = System.Math.Abs(card.Rank - move.Card.Rank);
					
					if (diff == 1 || diff == 2) {
						score -= 50;
					}
				}
			}
			
		}

		return score;

	}
	
	/// <summary>
	/// Returns the number of points to miss: all of points when the roll falls under the level's
	/// chance, else 0. Any nonzero current returns 0 at once. Stupid and unlisted levels use 40%,
	/// and Expert at 5% misses on rolls 0–4.
	/// </summary>
	public int GetMistake (int points, int current) {
		int mistake = 0;

		int mistakeRoll = UnityEngine.Random.Range(0, 100);

		int mistakeChance = 40;

		if (current > 0) {
			return 0;
		}
		
		if (difficultyLevel == (int)ComputerThinkLevel.Basic) {
			mistakeChance = 20;
		}
		else if (difficultyLevel == (int)ComputerThinkLevel.Intermediate) {
			mistakeChance = 15;
		}
		else if (difficultyLevel == (int)ComputerThinkLevel.Advanced) {
			mistakeChance = 10;
		}
		else if (difficultyLevel == (int)ComputerThinkLevel.Expert) {
			mistakeChance = 5;
		}
		else if (difficultyLevel == (int)ComputerThinkLevel.Master) {
			mistakeChance = 3;
		}
		else if (difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner) {
			mistakeChance = 1;
		}
		
		if (mistakeRoll < mistakeChance) {
			mistake = points;
		}

		//Three time winner never mistakes a full handed play.  
		if (difficultyLevel >= (int)ComputerThinkLevel.ThreeTimeWinner && points > 1) {
			mistake = 0;
		}

		return mistake;
	}
}
}
