using Cribbage;
using Tests.Support;
using Xunit;

namespace Tests.Ads
{
	public class AdTests
	{
		[Fact]
		public void WithNoAdTheGameStartsAndTheRewardedOfferIsNotAvailable()
		{
			Fresh.Run(() =>
			{
				// Before the ad manager is made, the interstitial is skipped and its handler still runs.
				bool skipped = false;
				AdManager.ShowInterstitialAd(() => skipped = true);
				Assert.True(skipped);

				TestGame.Boot();
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && MoPubStandIn.Calls.Exists(c => c.StartsWith("requestRewardedVideo")));

				// The rewarded offer is not loaded, and asking for it answers no reward at once.
				Assert.False(AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer));
				bool? shown = null;
				int reward = -1;
				AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer, (success, amount) =>
				{
					shown = success;
					reward = amount;
				});
				Assert.False(shown);
				Assert.Equal(0, reward);

				// The game starts without the interstitial.
				GameBoard board = new GameBoard(new GameConfiguration(GameMode.Classic));
				AppController.StartGame(board);
				Assert.Same(board, AppController.ActiveGame());
				Assert.Equal(AppController.ApplicationState.GameInProgress, AppController.State);
				Assert.DoesNotContain(MoPubStandIn.Calls, c => c.StartsWith("show"));
			});
		}
	}
}
