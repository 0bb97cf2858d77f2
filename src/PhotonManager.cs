using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Kept alive across scene loads. It connects to Photon only after a PlayFab login is announced,
/// and hands out matches.
/// </summary>
public class PhotonManager : Photon.PunBehaviour {

	public const string ConnectedToPhotonNotification = "ConnectedToPhotonNotification";

	enum State {
		Initialized,
		Connecting,
		Connected
	}

	private State m_currentState = State.Initialized;

	static PhotonManager s_sharedManager = null;
	static PhotonManager sharedManager {
		get {
			return s_sharedManager;
		}
	}

	void Awake() {
		// The most recently awakened instance becomes the shared one. Connect reads it, so Connect
		// must not run before any Awake.
		s_sharedManager = this;
		DontDestroyOnLoad (this.gameObject);

		PhotonNetwork.logLevel = PhotonLogLevel.Full;

		// Photon -- do not automatically join main lobby
		PhotonNetwork.autoJoinLobby = false;

		// Photon -- sync game using the master's scene
		PhotonNetwork.automaticallySyncScene = true;

		// Connecting waits for the "playfabLogin" notification, because Photon custom
		// authentication needs a token issued by PlayFab. If the token request fails, the error is
		// only logged and no connection is attempted.
		NotificationManager.AddObserver("playfabLogin", (note) => {
			PlayFabManager.GetPhotonAuthenticationToken((photonResult, photonError) => {
				if (photonError != null) {
					Debug.LogError(photonError.ErrorMessage);
				}
				else {
					Debug.Log("Photon Success!");
					Connect(photonResult.PhotonCustomAuthenticationToken);
				}
			});
		});
	}

	State currentState {
		get {
			return m_currentState;
		}
		set {
			m_currentState = value;
		}
	}

	public static void Connect(string authToken) {
		// Fresh authentication values replace any earlier ones on every call. The PlayFab id and
		// the token go to Photon as custom auth parameters.
		PhotonNetwork.AuthValues = new AuthenticationValues();
		PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
		PhotonNetwork.AuthValues.AddAuthParameter("username", PlayFabManager.PlayFabId);
		PhotonNetwork.AuthValues.AddAuthParameter("token", authToken);

		// ConnectUsingSettings only runs while the state is still Initialized. In any other state
		// the new auth values are stored but no connection starts. Photon keeps clients with
		// different game version strings apart, so every build that should meet must pass "1".
		if (sharedManager.currentState == State.Initialized) {
			PhotonNetwork.ConnectUsingSettings("1");
			sharedManager.currentState = State.Connecting;
		}
	}

	/// <summary>
	/// Each call creates a separate match GameObject, which the caller owns.
	/// </summary>
	public static PhotonMatch CreateMatch(string lobbyName, int maxPlayers) {
		return PhotonMatch.Create(lobbyName, maxPlayers);
	}

	#region Photon overrides
	public override void OnConnectedToPhoton() {
		Debug.Log("PhotonManager: OnConnectedToPhoton");
		currentState = State.Connected;
		// Lets other objects react once the Photon connection is up.
		NotificationManager.PostNotification (ConnectedToPhotonNotification);
	}

	public override void OnConnectedToMaster()
	{
		Debug.Log("PhotonManager: OnConnectedToMaster() was called by PUN");
	}
	/// <summary>
	/// Called after the connection to the master is lost. 
	/// </summary>
	/// <remarks>
	/// This will be called by PUN automatically, when the network status is evaluated.
	/// In that case, the connection state will be one of: PeerState.PeerCreated, PeerState.Disconnecting or PeerState.Disconnected.
	/// When you manually check the connection state, it is wise to expect 
	/// intermediate states, like PeerState.ConnectingToNameserver, PeerState.Authenticating etc..
	/// </remarks>
	public override void OnDisconnectedFromPhoton()
	{
		Debug.LogWarning("PhotonManager: OnDisconnectedFromPhoton() was called by PUN");
		currentState = State.Initialized;
	}

	/// <summary>Called on Master and Client. Override this method to get a result when you call PhotonNetwork.JoinLobby().</summary>
	public override void OnJoinedLobby()
	{
		Debug.Log("PhotonManager: OnConnectedToMaster() was called by PUN");
	}

	/// <summary>Called on Master and Client when this client successfully joined 
	/// a (random or specific) room. Check PhotonNetwork.room to get this Room's info or PhotonNetwork.playerList to see all players in it.</summary>
	/// <remarks>
	/// This can be useful (as example) to let one player spawn objects in the Room.
	/// Example: if (PhotonNetwork.isMasterClient) { /* spawn stuff */ }
	/// </remarks>
	/// <seealso cref="OnCreatedRoom"/>
	public override void OnJoinedRoom()
	{
		Debug.Log("PhotonManager: OnJoinedRoom() called by PUN. Now this client is in a room.");
	}

	/// <summary>
	/// Called when a JoinRandom() call failed. The parameter provides ErrorCode and message.
	/// </summary>
	/// <remarks>
	/// Most likely all rooms are full or no rooms are available. <br/>
	/// When using multiple lobbies (via JoinLobby or TypedLobby), another lobby might have more/fitting rooms.<br/>
	/// </remarks>
	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		Debug.Log("PhotonManager:OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");
	}

	/// <summary>
	/// Called when a remote player entered the room. This PhotonPlayer is already added to the playerlist at this time.
	/// </summary>
	/// <remarks>
	/// If your game starts with a certain number of players, this callback can be useful to check the
	/// Room.playerCount and find out if you can start.
	/// </remarks>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		UnityEngine.Debug.Log("PhotonManager: OnPhotonPlayerConnected() called by PUN.");
	}

	/// <summary>
	/// Called when a remote player left the room. This PhotonPlayer is already removed from the playerlist at this time.
	/// </summary>
	/// <remarks>
	/// When your client calls PhotonNetwork.leaveRoom, PUN will call this method on the remaining clients.
	/// When a remote client drops connection or gets closed, this callback gets executed. after a timeout
	/// of several seconds.
	/// </remarks>
	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		UnityEngine.Debug.Log("PhotonManager: OnPhotonPlayerDisconnected() called by PUN.");
	}
	#endregion
}
