using System;
using System.Collections.Generic;
using System.IO;
using CardLibrary;
using Cribbage;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Game
{
	/// <summary>
	/// The game scene's container without its engine assets: a move is shown in one frame, and
	/// where the user would act the seat-0 player picks at random among the board's own moves.
	/// </summary>
	class PlayingContainer : GameContainer
	{
		void Awake()
		{
		}

		// On load the container lays out the deck for the user's cut.
		public override void LoadBoard(GameBoard board)
		{
			this.board = board;
			if (board.Stage == GameStage.InitialCut && board.IsMyTurn)
			{
				Play(board.GetRandomCutMove());
			}
		}

		public override void ApplyMove(Move move, Action<Move> completionHandler)
		{
			// At CountDone the container shows the round summary, which the user then closes.
			bool roundOver = board.Stage == GameStage.CountDone;
			EngineHost.Post(() =>
			{
				completionHandler(move);
				if (roundOver)
				{
					myDelegate.GameContainerRoundSummaryFinished();
				}
			});
		}

		public override bool UserInputEnabled
		{
			set
			{
				if (value && board.Stage == GameStage.PlayCards)
				{
					List<Move> moves = board.GetPossibleMoves();
					Play(moves[UnityEngine.Random.Range(0, moves.Count)]);
				}
			}
		}

		public override void ShowDiscardDialog()
		{
			CardCollection hand = board.GetHand(board.CurrentPlayer).Copy();
			hand.Shuffle();
			Play(board.GetDiscardMove(new PlayingCard[] { hand[0], hand[1] }));
		}

		// The count entered is off by up to two either way.
		public override void ShowCountDialog()
		{
			CountMove move = board.CountCards();
			move.Points = Math.Max(0, move.Points + UnityEngine.Random.Range(-2, 3));
			move.Autocount = false;
			Play(move);
		}

		public override void ShowMugDialog()
		{
			// The total entered is the count's own, off by up to one either way.
			Play(MugMoveForTotal(board.CountMove.TotalPoints + UnityEngine.Random.Range(-1, 2)));
		}

		// The game-over screen is a prefab; its end exits the game.
		public override void HandleGameOver()
		{
			board.EndGame();
			myDelegate.GameContainerExitGame();
		}

		void Play(Move move)
		{
			EngineHost.Post(() => myDelegate.GameContainerMakeMove(move));
		}
	}

	/// <summary>
	/// The game scene's container with two hands and two turn indicators and no other scene
	/// objects; a move it hands on to HandleAdditionalMoveType (a mug's answer) ends a frame later.
	/// </summary>
	class TableContainer : GameContainer
	{
		void Awake()
		{
		}

		public void Load(GameBoard board)
		{
			this.board = board;
			handControllers = new HandController[2];
			playerIndicators = new CurrentPlayerIndicator[2];
			for (int i = 0; i < 2; i++)
			{
				handControllers[i] = new GameObject("Hand", typeof(RectTransform)).AddComponent<HandController>();
				playerIndicators[i] = new GameObject("Indicator").AddComponent<CurrentPlayerIndicator>();
				playerIndicators[i].indicator = new GameObject("Plain", typeof(RectTransform)).GetComponent<RectTransform>();
				playerIndicators[i].hilighedIndicator = new GameObject("Lit", typeof(RectTransform)).GetComponent<RectTransform>();
			}
		}

		public bool ShowsCurrentPlayer
		{
			get { return playerIndicators[0].IsCurrentPlayer || playerIndicators[1].IsCurrentPlayer; }
		}

		protected override void HandleAdditionalMoveType(Move move)
		{
			EngineHost.Post(SignalMoveCompleted);
		}
	}

	public class GameTests
	{
		// Launches the game and waits for the sign-in, as a player would before choosing a game; a
		// game scene, once loaded, gets its controller and container.
		static void Launch()
		{
			TestGame.Boot();
			SceneManager.sceneLoaded += (Scene scene, LoadSceneMode mode) =>
			{
				if (scene.name.StartsWith("Game"))
				{
					GameObject go = new GameObject("Game");
					go.SetActive(false);
					go.AddComponent<GameController>().gameContainer = go.AddComponent<PlayingContainer>();
					go.SetActive(true);
				}
			};
			TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);
		}

		// Starts or resumes a game, plays it out and checks the end that holds for every deal.
		static GameBoard PlayToEnd(Action start, long movesBefore)
		{
			GameBoard board = null;
			long posted = 0;
			NotificationManager.AddObserver(GameNotificationMove.Name, (Notification n) =>
			{
				board = ((GameNotificationMove)n.data).gameBoard;
				posted++;
			});
			start();
			TestGame.RunUntil(() => AppController.State == AppController.ApplicationState.MainMenu, 5000);
			Assert.True(board.IsGameOver);
			Assert.Equal(121, board.CurrentScores[board.GetWinner()]);
			Assert.True(board.CurrentScores[1 - board.GetWinner()] < 121);
			Assert.Equal(movesBefore + posted, board.MoveCounter);
			Assert.NotNull(board.Statistics);
			Assert.False(AppManager.InProgressSavedGame);
			// The end is recorded once, however often it is asked for.
			int xp = LevelManager.awardedXP;
			board.EndGame();
			Assert.Equal(xp, LevelManager.awardedXP);
			return board;
		}

		static void PlayWholeGame(GameMode mode)
		{
			Launch();
			PlayToEnd(() => AppController.StartGame(GameBoard.BoardWithConfiguration(new GameConfiguration(mode))), 0);
		}

		[Fact]
		public void ClassicGame()
		{
			Fresh.Run(() => PlayWholeGame(GameMode.Classic));
		}

		[Fact]
		public void MugginsGame()
		{
			Fresh.Run(() => PlayWholeGame(GameMode.Muggins));
		}

		[Fact]
		public void ShotgunGame()
		{
			Fresh.Run(() => PlayWholeGame(GameMode.Shotgun));
		}

		[Fact]
		public void FirstGame()
		{
			Fresh.Run(() =>
			{
				Launch();
				Assert.IsType<FirstGameBoard>(PlayToEnd(() => AppController.StartFirstGame(), 0));
			});
		}

		static string Describe(GameBoard board)
		{
			string cards = "";
			foreach (CardCollection collection in new CardCollection[] { board.PlayerHands[0], board.PlayerHands[1], board.CribCards, board.DiscardPile })
			{
				foreach (PlayingCard card in collection)
				{
					cards += card.Rank + "" + card.Suit + (card.Played ? "* " : " ");
				}
				cards += "| ";
			}
			return string.Join(" ", board.Stage, board.CurrentScores[0], board.CurrentScores[1], board.CurrentPlayer,
				board.CribPlayer, board.DealerId, board.CurrentTotal, board.TopCard.Rank, board.TopCard.Suit, cards);
		}

		[Fact]
		public void SavedMidRoundResumes()
		{
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, () =>
			{
				Launch();
				GameBoard board = GameBoard.BoardWithConfiguration(new GameConfiguration(GameMode.Classic));
				AppController.StartGame(board);
				TestGame.RunUntil(() => board.Stage == GameStage.PlayCards && board.DiscardPile.Count == 2);
				File.WriteAllText(Path.Combine(EngineHost.DataPath, "board.txt"), Describe(board) + board.MoveCounter);
			});
			Fresh.Run(folder, () =>
			{
				Launch();
				GameBoard saved = AppManager.SavedGame;
				Assert.NotNull(saved);
				Assert.Equal(File.ReadAllText(Path.Combine(EngineHost.DataPath, "board.txt")), Describe(saved) + saved.MoveCounter);
				Assert.Same(saved, PlayToEnd(AppController.ResumeSavedGame, saved.MoveCounter));
			});
		}

		[Fact]
		public void MoveAppliedFromCompletion()
		{
			Fresh.Run(() =>
			{
				// As the controller does, the next move is applied from the last one's completion;
				// it reports its own, and once moves end no player is shown as the current one.
				TableContainer container = new GameObject("Game").AddComponent<TableContainer>();
				container.Load(GameBoard.BoardWithConfiguration(new GameConfiguration(GameMode.Muggins)));
				bool done = false;
				container.ApplyMove(new NoMugMove(), (Move first) => container.ApplyMove(new NoMugMove(), (Move second) => done = true));
				TestGame.RunUntil(() => done, 10);
				Assert.False(container.ShowsCurrentPlayer);
			});
		}

		[Fact]
		public void TurnShownBeforeStart()
		{
			Fresh.Run(() =>
			{
				// The turn is set as soon as the indicator is made, before the engine starts it.
				GameObject go = new GameObject("Current", typeof(RectTransform), typeof(UIEffects.Gradient), typeof(CurrentPlayerNew));
				CurrentPlayerNew current = go.GetComponent<CurrentPlayerNew>();
				current.activeStartColor = Color.red;
				current.IsCurrentPlayer = true;
				Assert.Equal(Color.red, go.GetComponent<UIEffects.Gradient>().vertex1);
			});
		}
	}
}
