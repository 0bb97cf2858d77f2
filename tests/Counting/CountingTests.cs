using CardLibrary;
using Cribbage;
using Xunit;

namespace Tests.Counting
{
	public class CountingTests
	{
		static CardCollection Hand(params string[] cards)
		{
			CardCollection hand = CardCollection.Get();
			foreach (string card in cards)
			{
				hand.Add(new PlayingCard(card));
			}
			return hand;
		}

		[Fact]
		public void BestHandScoresTwentyNine()
		{
			CountMove move = new CountMove();
			int points = CountingUtilities.CountHand(move, Hand("5H", "5C", "5D", "JS"), new PlayingCard("5S"), false);
			Assert.Equal(29, points);
		}
	}
}
