using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// One match per GameObject, kept across scene loads. Connect joins the named lobby, then a random
/// room of maxPlayers, and creates such a room if none is free.
/// </summary>
public class PhotonMatch : Photon.PunBehaviour {	
	enum MessageCode {
		Configuration
	}

	/// <summary>
	/// These codes sort received events into the two queues. Events with any other code are
	/// dropped.
	/// </summary>
	private const byte EVENT_TYPE_DATA = 10;
	private const byte EVENT_TYPE_MESSAGE = 11;

	private string m_lobbyName;
	public string lobbyName {
		get {
			return m_lobbyName;
		}
		private set {
			m_lobbyName = value;
		}
	}

	private int m_maxPlayers;
	public int maxPlayers {
		get {
			return m_maxPlayers;
		}
		private set {
			m_maxPlayers = value;
		}
	}

	public enum Status {
		Initialized,
		Connecting,
		WaitingForPlayers,
		ReadyToStart,
		Connected,
		Disconnected
	}

	private Status m_status = Status.Initialized;
	public Status status {
		get {
			return m_status;
		}
	}

	public bool IsConnected {
		get {
			return true;
		}
	}


	/// <summary>
	/// Filled by OnEvent and never drained here, so consumers must dequeue.
	/// </summary>
	public Queue<PhotonEvent> dataQueue = new Queue<PhotonEvent>();
	public Queue<PhotonEvent> messageQueue = new Queue<PhotonEvent>();

	public event Action OnMatchReady;
	public event Action OnWaitingForPlayers;
	public event Action OnPlayerConnected;
	public event Action OnPlayerDisconnected;


	public static PhotonMatch Create(string lobbyName, int maxPlayers) {
		Debug.Log("New PhotonMatch");
		GameObject gameObject = new GameObject("PhotonMatch");
		PhotonMatch match = gameObject.AddComponent<PhotonMatch>();
		match.lobbyName = lobbyName;
		match.maxPlayers = maxPlayers;

		return match;
	}

	void Awake() {		
		DontDestroyOnLoad (this.gameObject);
	}


	public void SendData(object data) {
		Debug.Log("Sending Data");
		// The true argument sends reliably, so the event is resent until it arrives, in order.
		PhotonNetwork.RaiseEvent(EVENT_TYPE_DATA, data, true, RaiseEventOptions.Default);
	}

	public void SendMessage(object message) {
		Debug.Log("Sending Message");
		PhotonNetwork.RaiseEvent(EVENT_TYPE_MESSAGE, message, true, RaiseEventOptions.Default);
	}

	#region Photon overrides

	#region Photon Join Lobby / Join Room
	private void JoinLobby() {
		Debug.Log("JoinLobby");
		PhotonNetwork.JoinLobby(new TypedLobby(lobbyName, LobbyType.Default));
	}

	private void JoinRoom() {
		Debug.Log("JoinRoom");
		// maxPlayers is cast to a byte, so values above 255 wrap; for example 300 becomes 44.
		PhotonNetwork.JoinRandomRoom(null, (byte)maxPlayers);
	}

	/// <summary>Called on Master and Client. Override this method to get a result when you call PhotonNetwork.JoinLobby().</summary>
	public override void OnJoinedLobby()
	{
		Debug.Log("PhotonManager: OnConnectedToMaster() was called by PUN");
		JoinRoom ();
	}
	#endregion

	#region Photon Room

	public override void OnJoinedRoom()
	{
		Debug.Log("PhotonManager: OnJoinedRoom() called by PUN. Now this client (" + this.localPlayerId + ") is in a room.");

		// Ready means the room holds exactly maxPlayers, this client included. Both events are
		// invoked without a null check, so handlers must be attached before Connect.
		if (PhotonNetwork.playerList.Length == maxPlayers) {
			OnMatchReady();
		}
		else {
			OnWaitingForPlayers();
		}
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		Debug.Log("PhotonManager:OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");

		RoomOptions roomOptions = new RoomOptions();
		// The new room gets the same cap so the full-room check can be met.
		roomOptions.MaxPlayers = (byte)maxPlayers;

		// A null name makes the server pick a unique room name.
		PhotonNetwork.CreateRoom(null, roomOptions, null);
	}
	#endregion

	#region Photon Player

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

		if (OnPlayerConnected != null) {
			OnPlayerConnected ();
		}
		// Clients already in the room learn of the last arrival here, while the newcomer learns
		// through OnJoinedRoom. Each client raises OnMatchReady once.
		if (PhotonNetwork.playerList.Length == maxPlayers) {
			OnMatchReady();
		}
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
		// Invoked without a null check, so a handler must be attached.
		OnPlayerDisconnected();
	}

	#endregion

	private void OnEvent(byte eventCode, object content, int senderId) {
		Debug.Log("PhotonManager: OnEvent() called by PUN. Queueing");
		switch (eventCode) {
		case EVENT_TYPE_DATA:
			Debug.Log("Received Data");
			dataQueue.Enqueue(new PhotonEvent(eventCode, content, senderId));
			break;
		case EVENT_TYPE_MESSAGE:
			Debug.Log("Received Message");
			messageQueue.Enqueue(new PhotonEvent(eventCode, content, senderId));
			break;
		}
	}
	#endregion

	// Returns local number id
	public int localPlayerId {
		get {
			return PhotonNetwork.player.ID;
		}
	}

	// Returns master number id, if not connected returns -1;
	public int masterPlayerId {
		get {
			// Returns -1 when no listed player is master, for example outside a room.
			foreach (var player in PhotonNetwork.playerList) {
				if (player.isMasterClient) {
					return player.ID;
				}
			}
			return -1;
		}
	}

	// Return array of others
	public int[] opponentIds {
		get {
			int[] others = new int[PhotonNetwork.otherPlayers.Length];
			for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++) {
				others[i] = PhotonNetwork.otherPlayers[i].ID;
			}
			return others;
		}
	}

	public bool IsMaster {
		get {
			Debug.Log("PhotonMatch: masterPlayerId: " + masterPlayerId + " localPlayerId:" + localPlayerId);
			return masterPlayerId == localPlayerId;
		}
	}

	public PhotonPlayer[] Players {
		get {
			return PhotonNetwork.playerList;
		}
	}

	public void Connect() {
		// Subscribes before joining so no room event is missed. Calling Connect twice subscribes
		// twice, and each event is then queued twice.
		PhotonNetwork.OnEventCall += OnEvent;
		JoinLobby();
	}

	public void Disconnect() {
		PhotonNetwork.OnEventCall -= OnEvent;
	}

	void OnDestroy() {
		PhotonNetwork.OnEventCall -= OnEvent;
	}
}

public class PhotonEvent {
	public byte eventCode;
	public object content;
	public int senderId;

	public PhotonEvent(byte eventCode, object content, int senderId) {
		this.eventCode = eventCode;
		this.content = content;
		this.senderId = senderId;
	}
}
