// Stand-in for Photon PUN classic 1.x (PhotonView.cs, PhotonClasses.cs, Extensions.cs): PhotonView and its registry,
// Photon.MonoBehaviour, the PunRPC attribute, PhotonTargets, PhotonMessageInfo, PhotonStream, and PUN's global Extensions.
using System.Collections.Generic;
using UnityEngine;

namespace Photon {
    public class MonoBehaviour : UnityEngine.MonoBehaviour {
    }
}

public enum PhotonTargets { All, Others }

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute {
}

public class PhotonMessageInfo {
    public readonly PhotonPlayer sender;

    public PhotonMessageInfo(PhotonPlayer player) {
        sender = player;
    }
}

/// <summary>The values one OnPhotonSerializeView call writes, or reads back in the same order.</summary>
public class PhotonStream {
    private readonly bool _write;
    private readonly List<object> _data;
    private int _readIndex;

    public PhotonStream(bool write, object[] incomingData) {
        _write = write;
        _data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get { return _write; } }
    public bool isReading { get { return !_write; } }

    public void SendNext(object obj) {
        _data.Add(obj);
    }

    public object ReceiveNext() {
        return _data[_readIndex++];
    }
}

public class PhotonView : Photon.MonoBehaviour {
    /// <summary>View IDs of one player are ownerId * MAX_VIEW_IDS + 1 ..; those below MAX_VIEW_IDS belong to the scene.</summary>
    public const int MAX_VIEW_IDS = 1000;

    private static readonly Dictionary<int, PhotonView> _views = new Dictionary<int, PhotonView>();
    // Cloning copies only serialized fields, so the data of an instantiation is found through the view ID, as in PUN.
    private static readonly Dictionary<int, object[]> _instantiationDataOfViews = new Dictionary<int, object[]>();

    [SerializeField] private int _viewID;
    [SerializeField] private int _ownerId;
    private object[] _instantiationData;

    public int viewID {
        get { return _viewID; }
        set {
            Unregister();
            _viewID = value;
            _ownerId = value / MAX_VIEW_IDS;
            Register();
        }
    }

    public int ownerId { get { return _ownerId; } }

    public bool isSceneView { get { return _ownerId == 0; } }

    public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(_ownerId); } }

    public bool isMine {
        get { return _ownerId == PhotonNetwork.player.ID || (isSceneView && PhotonNetwork.isMasterClient); }
    }

    public object[] instantiationData {
        get {
            if (_instantiationData == null) _instantiationDataOfViews.TryGetValue(_viewID, out _instantiationData);
            return _instantiationData;
        }
        set { _instantiationData = value; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
        PhotonNetwork.RPC(this, methodName, target, false, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
        PhotonNetwork.RPC(this, methodName, targetPlayer, false, parameters);
    }

    public static PhotonView Find(int viewID) {
        PhotonView view;
        return _views.TryGetValue(viewID, out view) && view != null ? view : null;
    }

    /// <summary>Sets the state a network-instantiated view has from its first message on (before Awake of its clone).</summary>
    internal void SetInstantiation(int id, int ownerActorID, object[] data) {
        _viewID = id;
        _ownerId = ownerActorID;
        _instantiationData = data;
        if (data != null) _instantiationDataOfViews[id] = data;
    }

    internal void Register() {
        if (_viewID != 0) _views[_viewID] = this;
    }

    private void Unregister() {
        PhotonView registered;
        if (_viewID != 0 && _views.TryGetValue(_viewID, out registered) && ReferenceEquals(registered, this)) {
            _views.Remove(_viewID);
            _instantiationDataOfViews.Remove(_viewID);
        }
    }

    internal static bool IsUsed(int id) {
        return Find(id) != null;
    }

    internal static void ClearRegistry() {
        _views.Clear();
        _instantiationDataOfViews.Clear();
    }

    private void OnDestroy() {
        Unregister();
    }
}

/// <summary>PUN's extension methods that the game calls.</summary>
public static class Extensions {
    public static PhotonView GetPhotonView(this GameObject go) {
        return go.GetComponent<PhotonView>();
    }

    /// <summary>True when the squared distance between the two is below sqrMagnitudePrecision.</summary>
    public static bool AlmostEquals(this Vector3 target, Vector3 second, float sqrMagnitudePrecision) {
        return (target - second).sqrMagnitude < sqrMagnitudePrecision;
    }
}
