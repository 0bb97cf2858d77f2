namespace Cribbage
{
	/// <summary>
	/// Stored by name and by number (saved games, statistics keys, events).
	/// </summary>
	public enum GameMode
	{
		None,
		Classic,
		Muggins,
		Shotgun,
		ThreePlayer,
		Solitaire
	}

	public enum GameType
	{
		Single
	}

	public enum GameStage
	{
		Initial,
		CutForDealer,
		InitialCut,
		CardDeal,
		Discard,
		CutDeck,
		PlayCards,
		NoMoves,
		CountCards,
		CountCrib,
		CountDone,
		MugHand,
		MugCrib,
		GameNotOver,
		GameOver,
		Ended
	}

	public enum PlayerState
	{
		Playing,
		Go
	}

	public enum PlayerType
	{
		User,
		AI,
		Remote
	}

	public enum MoveType
	{
		CardPlay,
		Go,
		Cut,
		CutDeck,
		Deal,
		Discard,
		Count,
		Mug,
		NoMug,
		Accept,
		EndRound,
		GoldenHand,
		GoldenHandPlay
	}

	public enum AlertType
	{
		GameWon,
		GameLost
	}

	/// <summary>
	/// The computer's skill levels in ascending order, compared with the board's difficulty.
	/// </summary>
	public enum ComputerThinkLevel
	{
		Stupid,
		Basic,
		Intermediate,
		Advanced,
		Expert,
		Master,
		ThreeTimeWinner
	}

	/// <summary>
	/// Seats compared with Move.Player: the local user sits in seat 0, the computer in seat 1.
	/// </summary>
	public static class PlayerIndex
	{
		public const int User = 0;
		public const int App = 1;
	}

	public delegate void MakeMoveEventHandler(ComputerPlayer sender, Move move);
}
