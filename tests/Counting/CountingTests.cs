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

		[Fact]
		public void BestOfFourCountsEachFifteenOnce()
		{
			// Four cards alone: fifteen with the whole hand (and a run of three), with pairs, and
			// with threes.
			Assert.Equal(5, CountingUtilities.BestOfFourCount(Hand("AS", "2D", "3C", "9H")));
			Assert.Equal(6, CountingUtilities.BestOfFourCount(Hand("5C", "10H", "KS", "QD")));
			Assert.Equal(4, CountingUtilities.BestOfFourCount(Hand("2C", "3D", "10H", "KS")));
		}
	}
}
