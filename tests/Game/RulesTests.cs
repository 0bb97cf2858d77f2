using CardLibrary;
using Cribbage;
using Tests.Support;
using Xunit;

namespace Tests.Game
{
	public class RulesTests
	{
		// A round dealt by the computer (seat 1) from fixed six-card hands; each player discards
		// the last two, and the starter is cut. The user then leads.
		internal static GameBoard Round(GameBoard board, string userCards, string computerCards, string starter)
		{
			board.UpdateStage(GameStage.CardDeal);
			board.CribPlayer = 1;
			DealMove deal = new DealMove(2);
			deal.Player = 1;
			deal.Deck = Deck.DeckFromType(DeckType.Cribbage);
			deal.DealtCards[0].AddPlayingCardsFromString(userCards);
			deal.DealtCards[1].AddPlayingCardsFromString(computerCards);
			board.ApplyMove(deal);
			for (int i = 0; i < 2; i++)
			{
				CardCollection hand = board.GetHand(board.CurrentPlayer);
				board.ApplyMove(board.GetDiscardMove(new PlayingCard[] { hand[4], hand[5] }));
			}
			board.GoldenHandTopCard = new PlayingCard(starter);
			board.ApplyMove(board.GetCutDeckMove());
			return board;
		}

		// Plays "card:points" steps in turn order (a card not in the current player's hand
		// throws); "go" and "end" are the board's own end-of-play moves.
		internal static void Peg(GameBoard board, string steps)
		{
			foreach (string step in steps.Split(' '))
			{
				string[] parts = step.Split(':');
				ScoredMove move;
				if (parts[0] == "go" || parts[0] == "end")
				{
					Assert.Equal(GameStage.NoMoves, board.Stage);
					move = (ScoredMove)board.GetCardPlayEndMove();
					Assert.Equal(parts[0] == "go" ? MoveType.Go : MoveType.EndRound, move.Type);
				}
				else
				{
					Assert.Equal(GameStage.PlayCards, board.Stage);
					move = board.GetMoveForCard(new PlayingCard(parts[0]));
				}
				board.ApplyMove(move);
				Assert.True((parts.Length > 1 ? int.Parse(parts[1]) : 0) == move.Points, step);
			}
		}

		static GameBoard Classic(int difficulty)
		{
			GameConfiguration config = new GameConfiguration(GameMode.Classic);
			config.Difficulty = difficulty;
			return GameBoard.BoardWithConfiguration(config);
		}

		[Fact]
		public void PeggingAndHisHeels()
		{
			Fresh.Run(() =>
			{
				// His heels: the jack starter scores 2 for the dealer. Then fifteen, pair, three of
				// a kind, a go, and the last card.
				GameBoard board = Round(Classic(2), "10S,5C,2D,KC,AH,AD", "5D,5H,3H,6S,AC,AS", "JH");
				Assert.Equal(2, board.CurrentScores[1]);
				Peg(board, "10S 5D:2 5C:2 5H:6 2D 3H go end:1 KC 6S end:1");
				Assert.Equal(GameStage.CountCards, board.Stage);
				Assert.Equal(new int[] { 2, 12 }, board.CurrentScores.ToArray());

				// Runs of three and four (with a fifteen), 31 without a go point, then the last card.
				board = Round(Classic(2), "4C,6D,9C,10S,AH,AD", "5S,7C,8H,JD,AC,AS", "2C");
				Peg(board, "4C 5S 6D:5 7C:4 9C:2 end 8H 10S JD end:1");
				Assert.Equal(new int[] { 7, 5 }, board.CurrentScores.ToArray());
			});
		}

		[Fact]
		public void HandAndCribCounts()
		{
			// Nobs, a four-card hand flush, the starter's fifth, and the crib's all-five flush.
			Assert.Equal(1, Count("JH,2C,4D,8S", "KH", false));
			Assert.Equal(0, Count("JH,2C,4D,8S", "KS", false));
			Assert.Equal(4, Count("2H,4H,6H,8H", "KC", false));
			Assert.Equal(5, Count("2H,4H,6H,8H", "KH", false));
			Assert.Equal(0, Count("2H,4H,6H,8H", "KC", true));
			Assert.Equal(5, Count("2H,4H,6H,8H", "KH", true));
		}

		static int Count(string cards, string starter, bool crib)
		{
			CardCollection hand = CardCollection.Get().AddPlayingCardsFromString(cards);
			CountMove move = new CountMove();
			int points = crib ? CountingUtilities.CountCrib(move, hand, new PlayingCard(starter), true)
				: CountingUtilities.CountHand(move, hand, new PlayingCard(starter), false);
			Assert.Equal(points, move.TotalPoints);
			return points;
		}

		// The user's hand counted by hand in Muggins, at the computer's top level.
		static MugginsGameBoard MugginsCount(string hand, string starter, int claimedOverTruth, out int truth)
		{
			GameConfiguration config = new GameConfiguration(GameMode.Muggins);
			config.Difficulty = (int)ComputerThinkLevel.ThreeTimeWinner;
			MugginsGameBoard board = (MugginsGameBoard)GameBoard.BoardWithConfiguration(config);
			board.ComputerPlayer = ComputerPlayer.PlayerForBoard(board);
			board.DealerId = 1;
			board.CribPlayer = 1;
			board.PlayerHands[0] = CardCollection.Get().AddPlayingCardsFromString(hand);
			board.TopCard = new PlayingCard(starter);
			board.UpdateStage(GameStage.CountCards);
			CountMove count = board.CountCards();
			truth = count.Points;
			count.Points = truth + claimedOverTruth;
			count.Autocount = false;
			board.ApplyMove(count);
			Assert.Equal(GameStage.MugHand, board.Stage);
			board.ApplyMove(board.ComputerPlayer.GetBestMove(board));
			return board;
		}

		[Fact]
		public void Muggins()
		{
			Fresh.Run(() =>
			{
				TestGame.Boot();
				int truth;
				// Three points missed: the computer mugs them.
				MugginsGameBoard board = MugginsCount("2H,3C,4D,9S", "KC", -3, out truth);
				Assert.True(truth >= 3);
				Assert.Equal(new int[] { truth - 3, 3 }, board.CurrentScores.ToArray());
				Assert.Equal(1, board.PlayerMugCount[1]);
				Assert.Equal(GameStage.CountCards, board.Stage);
				Assert.Equal(1, board.CurrentPlayer);

				// Over-counting costs two points off the true count, and leaves nothing to mug.
				board = MugginsCount("2H,3C,4D,9S", "KC", 3, out truth);
				Assert.Equal(new int[] { truth - 2, 0 }, board.CurrentScores.ToArray());
				Assert.Equal(0, board.PlayerMugCount[1]);
			});
		}

		[Fact]
		public void SkunksAtGameOver()
		{
			Fresh.Run(() =>
			{
				GameBoard board = Classic(2);
				int[,] cases = { { 91, 0, 0 }, { 90, 1, 0 }, { 61, 1, 0 }, { 60, 1, 1 } };
				for (int i = 0; i < cases.GetLength(0); i++)
				{
					board.CurrentScores[0] = 121;
					board.CurrentScores[1] = cases[i, 0];
					Assert.True(board.IsGameOver);
					Assert.Equal(cases[i, 1] == 1, board.IsSkunk);
					Assert.Equal(cases[i, 2] == 1, board.IsDoubleSkunk);
				}
				// A forfeit is never a skunk.
				board.ForfeitGameWithWinner(1);
				Assert.False(board.IsSkunk || board.IsDoubleSkunk);
			});
		}

		[Fact]
		public void HintAtLowDifficulty()
		{
			Fresh.Run(() =>
			{
				// With 9 down, the 6 makes fifteen; a hint is given only at difficulty 0 and 1.
				GameBoard board = Round(Classic(1), "4C,6D,9C,10S,AH,AD", "5S,7C,8H,JD,AC,AS", "2C");
				Peg(board, "4C 5S");
				Assert.Equal(new PlayingCard("6D"), ((CardMove)board.Hint.Move).Card);
				Assert.Equal("Earn 2 Points for reaching 15", board.Hint.Reason);
				// The hint of a saved board reads back whole.
				Hint saved = StorageManager.ObjectFromJson<GameBoard>(StorageManager.ObjectToJson(board)).Hint;
				Assert.Equal(0, saved.Player);
				Assert.Equal(MoveType.CardPlay, saved.Type);
				Assert.Equal(new PlayingCard("6D"), ((CardMove)saved.Move).Card);
				// On 7 and 6 the 8 makes a run of three; a second 7 makes none.
				board = Round(Classic(1), "7H,7C,8D,KS,AH,AD", "6S,9C,10D,JD,AC,AS", "3C");
				Peg(board, "7H 6S");
				Assert.Equal(new PlayingCard("8D"), ((CardMove)board.Hint.Move).Card);
				Assert.Equal("Series of 3", board.Hint.Reason);
				board = Round(Classic(2), "4C,6D,9C,10S,AH,AD", "5S,7C,8H,JD,AC,AS", "2C");
				Peg(board, "4C 5S");
				Assert.Null(board.Hint);
			});
		}

		[Fact]
		public void DuplicateCardsOfTwoDecks()
		{
			// Each card of the second deck equals one of the first: the card asked for is the one
			// found, removed or dealt.
			CardCollection decks = Deck.NewStandardDeck(2);
			PlayingCard first = decks[0];
			PlayingCard second = decks[52];
			Assert.Equal(52, decks.IndexOfCard(second));
			Assert.True(decks.Remove(second));
			Assert.Same(first, decks[0]);
			PlayingCard king = decks[51];
			Assert.Equal(king, decks.DealCard());
			Assert.Same(king, decks[51]);
			Assert.Equal(102, decks.Count);
		}

		[Fact]
		public void TutorialFixedDeals()
		{
			Fresh.Run(() =>
			{
				// A player twelve behind gets every fixed deal: six cards, and a cut card that is
				// neither in the hand nor left in the deck.
				FirstGameBoard board = new FirstGameBoard(new GameConfiguration(GameMode.Classic));
				board.CurrentScores[0] = 60;
				board.CurrentScores[1] = 90;
				for (int deal = 0; deal < 8; deal++)
				{
					DealMove move = board.GetDealMove();
					PlayingCard cut = board.GetCutDeckMove().Card;
					Assert.Equal(-1, move.DealtCards[0].IndexOfCard(cut));
					Assert.Equal(39, move.Deck.Count);
				}
			});
		}
	}
}
