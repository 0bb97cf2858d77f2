/*
 * Builds pooled card collections: NewStandardDeck appends count sets of 52 cards, suits 0 to 3 by
 * ranks 1 to 13, and DeckFromType maps game types to one set.
 */
namespace CardLibrary
{
	public static class Deck
	{
		public static CardCollection NewStandardDeck(int count)
		{
			CardCollection deckCards = CardCollection.Get();

			for (;count > 0; count--)
			{
				for (int i = 0; i < 4; i++)
				{
					for (int j = 1; j <= 13; j++)
					{
						var card = new PlayingCard(j, (PlayingCardSuit)i);
						deckCards.Add(card);
					}
				}
			}

			return deckCards;
		}

		public static CardCollection DeckFromType(DeckType type)
		{
			CardCollection deck = null;

			// Other types return null.
			switch (type)
			{
				case DeckType.Cribbage:
				case DeckType.Klondike:
					deck = NewStandardDeck(1);
					break;
			}

			return deck;
		}
	}
}
