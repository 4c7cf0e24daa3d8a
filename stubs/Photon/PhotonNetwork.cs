// Stand-in for Photon PUN classic 1.x (PhotonNetwork.cs, NetworkingPeer.cs, PhotonHandler.cs, its enums): the client.
// Offline mode works as PUN's does (one local room, the local player is master, RPCs run locally, time is the local clock);
// online it talks to the in-process PhotonServer, answering on later engine frames through the hidden PhotonHandler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

/// <summary>
/// PUN's PeerState has more values, such as ConnectingToGameserver and ConnectedToGameserver, which
/// this client never reports.
/// </summary>
public enum PeerState {
    PeerCreated,
    ConnectingToMasterserver,
    Authenticating,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnecting,
    Disconnected
}

public enum DisconnectCause {
    ExceptionOnConnect,
    TimeoutDisconnect,
    DisconnectByServer,
    DisconnectByServerLogic,
    InvalidAuthentication
}

/// <summary>
/// PUN's NetworkingPeer is the whole network connection; this one only looks up a PhotonView by its
/// ID.
/// </summary>
public class NetworkingPeer {
    public PhotonView GetPhotonView(int viewID) {
        return PhotonView.Find(viewID);
    }
}

/// <summary>Hidden object whose Update delivers the server's answers, one step per frame.</summary>
internal class PhotonHandler : UnityEngine.MonoBehaviour {
    private void Update() {
        PhotonNetwork.RunQueued();
    }
}

public static class PhotonNetwork {
    // Photon's error codes for failed room operations.
    internal const short GameIdAlreadyExists = 32766;
    internal const short GameFull = 32765;
    internal const short GameClosed = 32764;
    internal const short GameDoesNotExist = 32758;

    internal static NetworkingPeer networkingPeer = new NetworkingPeer();

    private static PhotonPlayer _player = new PhotonPlayer(true, -1, "");
    private static bool _offlineMode;
    private static Room _room;
    private static PeerState _state = PeerState.PeerCreated;
    private static readonly List<Action> _queue = new List<Action>();
    private static PhotonHandler _handler;
    private static bool _roomListUpdateQueued;
    private static readonly List<GameObject> _instantiated = new List<GameObject>();
    private static readonly Dictionary<int, int> _lastViewNumber = new Dictionary<int, int>();

    public static bool autoCleanUpPlayerObjects = true;

    public static AuthenticationValues AuthValues { get; set; }

    public static PhotonPlayer player { get { return _player; } }

    public static Room room { get { return _room; } }

    public static string playerName {
        get { return _player.name; }
        set { _player.name = value; }
    }

    public static bool offlineMode {
        get { return _offlineMode; }
        set {
            if (value == _offlineMode) return;
            if (value && connected) {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            _offlineMode = value;
            _room = null;
            _player.ID = -1;
            if (value) SendMonoMessage("OnConnectedToMaster");
        }
    }

    public static bool connected {
        get {
            return _offlineMode || (_state != PeerState.PeerCreated && _state != PeerState.Disconnected &&
                _state != PeerState.ConnectingToMasterserver);
        }
    }

    public static ConnectionState connectionState {
        get {
            if (_offlineMode) return ConnectionState.Connected;
            switch (_state) {
                case PeerState.PeerCreated:
                case PeerState.Disconnected: return ConnectionState.Disconnected;
                case PeerState.ConnectingToMasterserver: return ConnectionState.Connecting;
                case PeerState.Disconnecting: return ConnectionState.Disconnecting;
                default: return ConnectionState.Connected;
            }
        }
    }

    public static PeerState connectionStateDetailed {
        get {
            if (_offlineMode) return _room != null ? PeerState.Joined : PeerState.ConnectedToMaster;
            return _state;
        }
    }

    public static bool insideLobby { get { return !_offlineMode && _state == PeerState.JoinedLobby; } }

    /// <summary>The master is the local player offline, otherwise the room's player with the lowest actor number.</summary>
    internal static PhotonPlayer masterClient {
        get {
            if (_offlineMode) return _player;
            return _room != null ? PhotonServer.MasterOf(_room) : null;
        }
    }

    public static bool isMasterClient { get { return masterClient == _player; } }

    public static PhotonPlayer[] playerList {
        get { return _room != null ? _room.players.ToArray() : new[] { _player }; }
    }

    public static PhotonPlayer[] otherPlayers {
        get { return Array.FindAll(playerList, p => !p.isLocal); }
    }

    /// <summary>The server runs in this process on the engine's clock, so online and offline time is the game time.</summary>
    public static double time { get { return Time.time; } }

    public static int countOfPlayersInRooms { get { return _offlineMode ? 0 : PhotonServer.PlayersInRooms; } }

    public static int countOfPlayers {
        get { return countOfPlayersInRooms + (!_offlineMode && connected && _room == null ? 1 : 0); }
    }

    // ---- connection ----

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) {
        if (_state != PeerState.PeerCreated && _state != PeerState.Disconnected) {
            Debug.LogWarning("ConnectToMaster() was called while not disconnected. State: " + _state);
            return false;
        }
        if (_offlineMode) {
            offlineMode = false;
            Debug.LogWarning("ConnectToMaster() disabled the offline mode. No longer offline.");
        }
        _state = PeerState.ConnectingToMasterserver;
        Later(() => {
            _state = PeerState.Authenticating;
            SendMonoMessage("OnConnectedToPhoton");
            Later(Authenticate);
        });
        return true;
    }

    private static void Authenticate() {
        string error = PhotonServer.Authenticate(AuthValues);
        if (error != null) {
            SendMonoMessage("OnCustomAuthenticationFailed", error);
            _state = PeerState.Disconnecting;
            Later(FinishDisconnect);
            return;
        }
        _state = PeerState.ConnectedToMaster;
        // The lobby is always joined next, as in PUN with autoJoinLobby on. With it off, PUN stays
        // on the master and calls OnConnectedToMaster, which this client never does online.
        Later(JoinLobby);
    }

    private static void JoinLobby() {
        _state = PeerState.JoinedLobby;
        SendMonoMessage("OnJoinedLobby");
        SendMonoMessage("OnReceivedRoomListUpdate");
    }

    public static void Disconnect() {
        if (_offlineMode) {
            _offlineMode = false;
            _room = null;
            _state = PeerState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (_state == PeerState.PeerCreated || _state == PeerState.Disconnected) {
            Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed. State: " + _state);
            return;
        }
        _queue.Clear();
        _state = PeerState.Disconnecting;
        Later(FinishDisconnect);
    }

    private static void FinishDisconnect() {
        LeftRoomCleanup();
        _state = PeerState.Disconnected;
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    /// <summary>Kicks a player: only the master client may; the kicked client leaves the room.</summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer) {
        if (!isMasterClient) {
            Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
            return false;
        }
        if (kickPlayer == null) {
            Debug.LogError("CloseConnection: No such player connected!");
            return false;
        }
        if (!kickPlayer.isLocal && !_offlineMode) Later(() => PhotonServer.RemoveRemotePlayer(kickPlayer));
        return true;
    }

    // ---- rooms ----

    public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby) {
        var options = new RoomOptions {
            isVisible = isVisible,
            isOpen = isOpen,
            maxPlayers = maxPlayers,
            customRoomProperties = customRoomProperties,
            customRoomPropertiesForLobby = propsToListInLobby
        };
        if (_offlineMode) {
            if (_room != null) {
                Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterOfflineRoom(new Room(roomName, options), true);
            return true;
        }
        if (!CanCallRoomOperation("CreateRoom")) return false;

        PeerState before = _state;
        _state = PeerState.Joining;
        Later(() => {
            Room created = PhotonServer.CreateRoom(roomName, options, _player);
            if (created == null) {
                _state = before;
                SendMonoMessage("OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
                return;
            }
            _room = created;
            _state = PeerState.Joined;
            SendMonoMessage("OnCreatedRoom");
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName) {
        if (_offlineMode) {
            if (_room != null) {
                Debug.LogError("JoinRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterOfflineRoom(new Room(roomName, null), false);
            return true;
        }
        if (!CanCallRoomOperation("JoinRoom")) return false;

        PeerState before = _state;
        _state = PeerState.Joining;
        Later(() => {
            short errorCode;
            string message;
            Room joined = PhotonServer.JoinRoom(roomName, _player, out errorCode, out message);
            if (joined == null) {
                _state = before;
                SendMonoMessage("OnPhotonJoinRoomFailed", errorCode, message);
                return;
            }
            _room = joined;
            _state = PeerState.Joined;
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveRoom() {
        if (_room == null) {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + connectionStateDetailed);
            return false;
        }
        if (_offlineMode) {
            _room = null;
            SendMonoMessage("OnLeftRoom");
            return true;
        }
        _state = PeerState.Leaving;
        Later(() => {
            LeftRoomCleanup();
            _state = PeerState.ConnectedToMaster;
            Later(JoinLobby);
        });
        return true;
    }

    public static RoomInfo[] GetRoomList() {
        return insideLobby ? PhotonServer.GetRoomList() : new RoomInfo[0];
    }

    /// <summary>In a room the properties are set and reported; outside one they are only kept for the next room.</summary>
    public static void SetPlayerCustomProperties(Hashtable customProperties) {
        if (_room != null) _player.SetCustomProperties(customProperties);
        else _player.MergeProperties(customProperties);
    }

    private static bool CanCallRoomOperation(string operation) {
        if (_state == PeerState.JoinedLobby || _state == PeerState.ConnectedToMaster) return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    private static void EnterOfflineRoom(Room offlineRoom, bool created) {
        _room = offlineRoom;
        _player.ID = 1;
        offlineRoom.players.Add(_player);
        offlineRoom.playerCount = 1;
        if (created) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    /// <summary>Leaves the server's room and, with autoCleanUpPlayerObjects, destroys what was network-instantiated.</summary>
    private static void LeftRoomCleanup() {
        Room left = _room;
        if (left == null) return;
        _room = null;
        PhotonServer.LeaveRoom(left, _player);
        _player.ID = -1;
        if (autoCleanUpPlayerObjects) {
            foreach (GameObject go in _instantiated)
                if (go != null) UnityEngine.Object.Destroy(go);
            _instantiated.Clear();
        }
        SendMonoMessage("OnLeftRoom");
    }

    // ---- objects ----

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, params object[] data) {
        if (!connected) {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        // group is dropped, here and in InstantiateSceneObject; PUN stores it on each PhotonView
        // of the new object for interest groups.
        return NetworkInstantiate(prefabName, position, rotation, _player.ID, data);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, params object[] data) {
        if (!connected) {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        if (!isMasterClient) {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return NetworkInstantiate(prefabName, position, rotation, 0, data);
    }

    /// <summary>
    /// The prefab's PhotonViews get their view IDs, owner and data before it is cloned (so Awake of the clone sees them),
    /// and are reset afterwards; the clone then gets OnPhotonInstantiate.
    /// </summary>
    private static GameObject NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, int ownerActorID, object[] data) {
        var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null) {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }

        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView view in prefabViews) view.SetInstantiation(AllocateViewID(ownerActorID), ownerActorID, data);
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in prefabViews) view.SetInstantiation(0, 0, null);

        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) {
            PhotonView added = go.AddComponent<PhotonView>();
            added.SetInstantiation(AllocateViewID(ownerActorID), ownerActorID, data);
            views = new[] { added };
        }
        foreach (PhotonView view in views) view.Register();
        _instantiated.Add(go);

        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(_player), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    private static int AllocateViewID(int ownerActorID) {
        int last;
        _lastViewNumber.TryGetValue(ownerActorID, out last);
        for (int i = 1; i < PhotonView.MAX_VIEW_IDS; i++) {
            last = last % (PhotonView.MAX_VIEW_IDS - 1) + 1;
            int id = ownerActorID * PhotonView.MAX_VIEW_IDS + last;
            if (!PhotonView.IsUsed(id)) {
                _lastViewNumber[ownerActorID] = last;
                return id;
            }
        }
        Debug.LogError("AllocateViewID() failed. User " + ownerActorID + " is out of view IDs, as all are used.");
        return 0;
    }

    /// <summary>
    /// The object is removed only on this client; PUN's Destroy also removes it on the other
    /// clients of the room.
    /// </summary>
    public static void Destroy(GameObject targetGo) {
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view != null && _room != null && !view.isMine && !isMasterClient) {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        _instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>This project's PUN copy loads the level asynchronously and hands back the operation.</summary>
    public static AsyncOperation LoadLevel(string levelName) {
        return Application.LoadLevelAsync(levelName);
    }

    // ---- RPCs ----

    /// <summary>All runs the method here at once; the other clients of a room are not in this process.</summary>
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters) {
        if (!CanSendRpc()) return;
        // Only All runs the method. AllBuffered, and MasterClient when this client is the master,
        // run nowhere here, though PUN runs both on this client as well. encrypt is ignored.
        if (target == PhotonTargets.All) ExecuteRpc(view, methodName, parameters ?? new object[0]);
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, bool encrypt, params object[] parameters) {
        if (!CanSendRpc()) return;
        // An RPC for any other player is dropped without a message; PUN sends it to that player's
        // client.
        if (targetPlayer.isLocal) ExecuteRpc(view, methodName, parameters ?? new object[0]);
    }

    private static bool CanSendRpc() {
        if (!connected) {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return false;
        }
        if (_room == null) {
            Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped.");
            return false;
        }
        return true;
    }

    /// <summary>Calls the [PunRPC] method of that name on every component of the view's object whose parameters fit.</summary>
    private static void ExecuteRpc(PhotonView view, string methodName, object[] args) {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>()) {
            MethodInfo method = FindRpcMethod(behaviour.GetType(), methodName, args);
            if (method == null) continue;
            found = true;

            ParameterInfo[] parameters = method.GetParameters();
            var callArgs = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++) callArgs[i] = ConvertArg(args[i], parameters[i].ParameterType);
            if (parameters.Length > args.Length) callArgs[args.Length] = new PhotonMessageInfo(_player);

            object result;
            try {
                result = method.Invoke(behaviour, callArgs);
            }
            catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is IEnumerator) behaviour.StartCoroutine((IEnumerator)result);
        }
        if (!found) {
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName +
                "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + args.Length);
        }
    }

    private static MethodInfo FindRpcMethod(Type type, string methodName, object[] args) {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
            foreach (MethodInfo method in t.GetMethods(flags)) {
                if (method.Name == methodName && Attribute.IsDefined(method, typeof(PunRPC), true) && ArgsFit(method, args))
                    return method;
            }
        }
        return null;
    }

    private static bool ArgsFit(MethodInfo method, object[] args) {
        ParameterInfo[] parameters = method.GetParameters();
        int count = parameters.Length;
        if (count > 0 && parameters[count - 1].ParameterType == typeof(PhotonMessageInfo)) count--;
        if (count != args.Length) return false;
        for (int i = 0; i < count; i++) {
            Type type = parameters[i].ParameterType;
            object arg = args[i];
            // Any primitive or enum argument fits any primitive or enum parameter and is then
            // converted, so an int 3 for a float parameter becomes 3f. PUN matches the exact type
            // (an enum through its underlying type), so there such a call finds no method.
            if (arg == null ? type.IsValueType : !type.IsInstanceOfType(arg) && !(IsNumber(arg) && (type.IsPrimitive || type.IsEnum)))
                return false;
        }
        return true;
    }

    private static bool IsNumber(object arg) {
        return arg is IConvertible && (arg.GetType().IsPrimitive || arg.GetType().IsEnum);
    }

    private static object ConvertArg(object arg, Type type) {
        if (arg == null || type.IsInstanceOfType(arg)) return arg;
        if (type.IsEnum) return Enum.ToObject(type, Convert.ChangeType(arg, Enum.GetUnderlyingType(type)));
        return Convert.ChangeType(arg, type);
    }

    // ---- callbacks and frames ----

    /// <summary>Sends a PUN callback by name to every active MonoBehaviour, as PUN does (two or more values go as one object[]).</summary>
    internal static void SendMonoMessage(string methodName, params object[] parameters) {
        var targets = new HashSet<GameObject>();
        foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
            targets.Add(behaviour.gameObject);
        foreach (GameObject go in targets) {
            if (go == null) continue;
            if (parameters.Length == 0) go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
            else go.SendMessage(methodName, parameters.Length == 1 ? parameters[0] : parameters, SendMessageOptions.DontRequireReceiver);
        }
    }

    internal static PhotonPlayer FindPlayer(int actorID) {
        if (actorID == _player.ID) return _player;
        return _room != null ? _room.players.Find(p => p.ID == actorID) : null;
    }

    /// <summary>Queues work for the next frame of the PhotonHandler (created on first use, re-created if destroyed).</summary>
    private static void Later(Action step) {
        if (_handler == null) {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _handler = go.AddComponent<PhotonHandler>();
        }
        _queue.Add(step);
    }

    /// <summary>Runs the steps queued before this frame; the steps they queue run on the next frames.</summary>
    internal static void RunQueued() {
        int count = _queue.Count;
        for (int i = 0; i < count && _queue.Count > 0; i++) {
            Action step = _queue[0];
            _queue.RemoveAt(0);
            step();
        }
    }

    // ---- what the server tells this client ----

    internal static void OnServerPlayerJoined(Room serverRoom, PhotonPlayer joined) {
        if (serverRoom == _room) SendMonoMessage("OnPhotonPlayerConnected", joined);
    }

    internal static void OnServerPlayerLeft(Room serverRoom, PhotonPlayer left, bool masterSwitched) {
        if (serverRoom != _room) return;
        SendMonoMessage("OnPhotonPlayerDisconnected", left);
        if (masterSwitched) SendMonoMessage("OnMasterClientSwitched", masterClient);
    }

    internal static void OnServerRoomListChanged() {
        if (!insideLobby || _roomListUpdateQueued) return;
        _roomListUpdateQueued = true;
        Later(() => {
            _roomListUpdateQueued = false;
            if (insideLobby) SendMonoMessage("OnReceivedRoomListUpdate");
        });
    }

    /// <summary>Back to a fresh client: disconnected, online mode, no room, no views (PhotonServer.Reset calls it).</summary>
    internal static void ResetClient() {
        _offlineMode = false;
        _room = null;
        _state = PeerState.PeerCreated;
        _player = new PhotonPlayer(true, -1, "");
        AuthValues = null;
        autoCleanUpPlayerObjects = true;
        _queue.Clear();
        _roomListUpdateQueued = false;
        _instantiated.Clear();
        _lastViewNumber.Clear();
        PhotonView.ClearRegistry();
    }
}
