namespace CardLibrary
{
	/// <summary>
	/// The four suits, numbered 0 to 3 as Deck builds them.
	/// </summary>
	public enum PlayingCardSuit
	{
		Clubs,
		Diamonds,
		Hearts,
		Spades
	}

	public enum CardState
	{
		FaceDown,
		FaceUp
	}

	public enum CardSort
	{
		RankSuit,
		SuitRank
	}

	public enum DeckType
	{
		Cribbage,
		Klondike
	}
}
