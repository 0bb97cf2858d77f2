// Stand-in for Photon PUN classic (PhotonNetwork and the types around it): one local client whose server,
// lobbies and rooms live in this process. Custom auth tokens are checked with the PlayFab stand-in.
// LobbyType, CustomAuthenticationType and PhotonLogLevel are declared by the game, which this assembly
// cannot see, so members taking them are typed System.Enum.
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);

	public static EventCallback OnEventCall;
	public static Enum logLevel;
	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	public static AuthenticationValues AuthValues;

	class Room
	{
		public string name;
		public string lobby;
		public byte maxPlayers;
		public int masterId;
		public int lastActorId;
		public List<PhotonPlayer> players = new List<PhotonPlayer>();
	}

	const short NoRandomMatchFound = 32760;
	static readonly PhotonPlayer localPlayer = new PhotonPlayer();
	static readonly List<Room> rooms = new List<Room>();
	static bool connecting;
	static bool connected;
	static bool joining;
	static string lobby = "";
	static Room room;

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return Array.FindAll(playerList, p => p != localPlayer); }
	}

	internal static int MasterClientId
	{
		get { return room == null ? 0 : room.masterId; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connecting || connected)
		{
			Debug.Log("PhotonNetwork: ConnectUsingSettings() failed, already connected or connecting.");
			return false;
		}
		connecting = true;
		AuthenticationValues auth = AuthValues;
		EngineHost.Post(() =>
		{
			connecting = false;
			if (auth != null && !auth.Accepted())
			{
				Debug.Log("PhotonNetwork: custom authentication failed.");
				Send(b => b.OnDisconnectedFromPhoton());
				return;
			}
			connected = true;
			Send(b => b.OnConnectedToPhoton());
			EngineHost.Post(() =>
			{
				if (autoJoinLobby)
				{
					JoinLobby(null);
				}
				else
				{
					Send(b => b.OnConnectedToMaster());
				}
			});
		});
		return true;
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!OnMaster("JoinLobby"))
		{
			return false;
		}
		lobby = typedLobby == null ? "" : typedLobby.name ?? "";
		EngineHost.Post(() => Send(b => b.OnJoinedLobby()));
		return true;
	}

	/// <summary>
	/// expectedCustomRoomProperties is ignored here; PUN only matches rooms whose properties fit
	/// it.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!OnMaster("JoinRandomRoom"))
		{
			return false;
		}
		joining = true;
		string inLobby = lobby;
		EngineHost.Post(() =>
		{
			Room found = rooms.Find(r => r.lobby == inLobby
				&& (r.maxPlayers == 0 || r.players.Count < r.maxPlayers)
				&& (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers));
			if (found != null)
			{
				Enter(found);
				return;
			}
			joining = false;
			Send(b => b.OnPhotonRandomJoinFailed(new object[] { NoRandomMatchFound, "No match found" }));
		});
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!OnMaster("CreateRoom"))
		{
			return false;
		}
		// A taken name fails at once here; PUN returns true and reports it through
		// OnPhotonCreateRoomFailed.
		if (roomName != null && rooms.Exists(r => r.name == roomName))
		{
			Debug.Log("PhotonNetwork: CreateRoom() failed, a room named " + roomName + " exists.");
			return false;
		}
		Room created = new Room();
		created.name = roomName ?? Guid.NewGuid().ToString();
		created.lobby = typedLobby == null ? lobby : typedLobby.name ?? "";
		created.maxPlayers = roomOptions == null ? (byte)0 : roomOptions.MaxPlayers;
		joining = true;
		EngineHost.Post(() =>
		{
			rooms.Add(created);
			Enter(created);
		});
		return true;
	}

	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (room == null)
		{
			Debug.Log("PhotonNetwork: RaiseEvent() failed, not in a room.");
			return false;
		}
		// The default options send to the other players in the room; this process holds none.
		return true;
	}

	static bool OnMaster(string operation)
	{
		if (!connected || room != null || joining)
		{
			Debug.Log("PhotonNetwork: " + operation + "() failed, only possible when connected to the master server and not in or joining a room.");
			return false;
		}
		return true;
	}

	static void Enter(Room r)
	{
		joining = false;
		localPlayer.ID = ++r.lastActorId;
		if (r.players.Count == 0)
		{
			r.masterId = localPlayer.ID;
		}
		r.players.Add(localPlayer);
		room = r;
		Send(b => b.OnJoinedRoom());
	}

	static void Send(Action<PunBehaviour> callback)
	{
		foreach (PunBehaviour b in UnityEngine.Object.FindObjectsOfType<PunBehaviour>())
		{
			callback(b);
		}
	}
}

public class PhotonPlayer
{
	internal PhotonPlayer()
	{
		ID = -1;
	}

	public int ID { get; internal set; }

	public bool isMasterClient
	{
		get { return PhotonNetwork.MasterClientId == ID; }
	}
}

public class AuthenticationValues
{
	readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	// Holds the game's CustomAuthenticationType.
	public Enum AuthType { get; set; }

	public void AddAuthParameter(string key, string value)
	{
		parameters[key] = value;
	}

	// Custom auth is accepted when the PlayFab stand-in confirms the token issued to "username".
	internal bool Accepted()
	{
		if (AuthType == null || AuthType.ToString() != "Custom")
		{
			return true;
		}
		string user, token;
		parameters.TryGetValue("username", out user);
		parameters.TryGetValue("token", out token);
		return user != null && token != null && PlayFab.PlayFabServer.VerifyPhotonToken(user, token);
	}
}

public class TypedLobby
{
	internal readonly string name;

	// type holds the game's LobbyType.
	public TypedLobby(string name, Enum type)
	{
		// The type is dropped here, so lobbies differ by name alone; PUN tells lobbies apart by
		// name and type.
		this.name = name;
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
}

public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public class PhotonStream
{
}

public struct PhotonMessageInfo
{
}
