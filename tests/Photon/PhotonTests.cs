using Tests.Support;
using Xunit;

namespace Tests.Photon
{
	public class PhotonTests
	{
		[Fact]
		public void AfterLoginTheClientConnectsAndAMatchOpensItsRoom()
		{
			Fresh.Run(() =>
			{
				bool connected = false;
				TestGame.Boot();
				NotificationManager.AddObserver(PhotonManager.ConnectedToPhotonNotification, n => connected = true);
				TestGame.RunUntil(() => connected);
				Assert.True(PlayFabManager.IsLoggedIn);

				// No room is free, so the match makes one and waits there, as its master, for the other player.
				PhotonMatch match = PhotonManager.CreateMatch("classic", 2);
				bool waiting = false;
				bool ready = false;
				match.OnWaitingForPlayers += () => waiting = true;
				match.OnMatchReady += () => ready = true;
				match.Connect();
				TestGame.RunUntil(() => waiting);
				Assert.False(ready);
				Assert.True(match.IsMaster);
				Assert.Single(match.Players);
				Assert.Empty(match.opponentIds);
			});
		}
	}
}
