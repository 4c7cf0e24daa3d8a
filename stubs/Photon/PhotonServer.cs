// Stand-in for the Photon Cloud (its master and game servers), which the game reached over the network: a plain in-process
// server holding the rooms of this process. It checks custom authentication with the token the PlayFab stand-in issued.
// No other client is in a room unless a test adds one with AddRemotePlayer.
using System;
using System.Collections.Generic;
using PlayFab.Internal;

public static class PhotonServer {
    private static readonly List<Room> _rooms = new List<Room>();

    /// <summary>Null when the client may connect, otherwise the reason it may not.</summary>
    internal static string Authenticate(AuthenticationValues auth) {
        if (auth == null || auth.AuthType != CustomAuthenticationType.Custom) return null;
        string playFabId = auth.GetAuthParameter("username");
        string token = auth.GetAuthParameter("Token");
        if (PlayFabBackend.IsValidPhotonToken(playFabId, token)) return null;
        return "Custom authentication failed: the Photon token of '" + playFabId + "' was not accepted.";
    }

    /// <summary>Creates the room with the creator in it; null when a room of that name exists.</summary>
    internal static Room CreateRoom(string roomName, RoomOptions options, PhotonPlayer creator) {
        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
        if (FindRoom(roomName) != null) return null;
        var room = new Room(roomName, options);
        _rooms.Add(room);
        AddPlayer(room, creator);
        PhotonNetwork.OnServerRoomListChanged();
        return room;
    }

    internal static Room JoinRoom(string roomName, PhotonPlayer player, out short errorCode, out string message) {
        Room room = FindRoom(roomName);
        errorCode = 0;
        message = null;
        if (room == null) {
            errorCode = PhotonNetwork.GameDoesNotExist;
            message = "Game does not exist";
        }
        else if (!room.open) {
            errorCode = PhotonNetwork.GameClosed;
            message = "Game closed";
        }
        else if (room.maxPlayers > 0 && room.players.Count >= room.maxPlayers) {
            errorCode = PhotonNetwork.GameFull;
            message = "Game full";
        }
        if (errorCode != 0) return null;

        AddPlayer(room, player);
        PhotonNetwork.OnServerRoomListChanged();
        return room;
    }

    /// <summary>Takes the player out; an empty room closes, otherwise the others hear of it (and of a new master).</summary>
    internal static void LeaveRoom(Room room, PhotonPlayer player) {
        PhotonPlayer oldMaster = MasterOf(room);
        room.players.Remove(player);
        room.playerCount = room.players.Count;
        if (room.players.Count == 0) _rooms.Remove(room);
        else PhotonNetwork.OnServerPlayerLeft(room, player, MasterOf(room) != oldMaster);
        PhotonNetwork.OnServerRoomListChanged();
    }

    internal static PhotonPlayer MasterOf(Room room) {
        PhotonPlayer master = null;
        foreach (PhotonPlayer p in room.players)
            if (master == null || p.ID < master.ID) master = p;
        return master;
    }

    /// <summary>The visible rooms as the lobby lists them: only the properties named for the lobby.</summary>
    internal static RoomInfo[] GetRoomList() {
        var list = new List<RoomInfo>();
        foreach (Room room in _rooms) {
            if (!room.visible) continue;
            var lobbyProperties = new ExitGames.Client.Photon.Hashtable();
            foreach (string key in room.propertiesListedInLobby)
                if (room.customProperties.ContainsKey(key)) lobbyProperties[key] = room.customProperties[key];
            list.Add(new RoomInfo(room.name, lobbyProperties) {
                playerCount = room.players.Count,
                maxPlayers = room.maxPlayers,
                open = room.open,
                visible = room.visible
            });
        }
        return list.ToArray();
    }

    internal static int PlayersInRooms {
        get {
            int count = 0;
            foreach (Room room in _rooms) count += room.players.Count;
            return count;
        }
    }

    private static Room FindRoom(string roomName) {
        return _rooms.Find(r => r.name == roomName);
    }

    private static void AddPlayer(Room room, PhotonPlayer player) {
        player.ID = ++room.lastActorID;
        room.players.Add(player);
        room.playerCount = room.players.Count;
    }

    // ---- for tests and the host ----

    /// <summary>Puts another client's player into the room (made, visible and open, if missing); the local client in it hears OnPhotonPlayerConnected.
    /// The player's custom properties (those its own client set before joining) come with the join, as in PUN.
    /// A missing room is made as that client would create it, with roomOptions when given.</summary>
    public static PhotonPlayer AddRemotePlayer(string roomName, string playerName, ExitGames.Client.Photon.Hashtable customProperties = null, RoomOptions roomOptions = null) {
        Room room = FindRoom(roomName);
        if (room == null) {
            room = new Room(roomName, roomOptions ?? new RoomOptions());
            _rooms.Add(room);
        }
        var player = new PhotonPlayer(false, 0, playerName);
        if (customProperties != null) player.MergeProperties(customProperties);
        AddPlayer(room, player);
        PhotonNetwork.OnServerPlayerJoined(room, player);
        PhotonNetwork.OnServerRoomListChanged();
        return player;
    }

    /// <summary>Another client's player leaves its room (also what a kick by CloseConnection does).</summary>
    public static void RemoveRemotePlayer(PhotonPlayer player) {
        Room room = _rooms.Find(r => r.players.Contains(player));
        if (room != null) LeaveRoom(room, player);
    }

    /// <summary>Closes every room and chat channel and puts the PUN client back to a fresh, disconnected state.</summary>
    public static void Reset() {
        _rooms.Clear();
        PhotonNetwork.ResetClient();
        ExitGames.Client.Photon.Chat.ChatServer.Reset();
    }
}
