// Stand-in for Photon PUN classic 1.x (PhotonPlayer.cs, Room.cs, RoomInfo.cs, RoomOptions, AuthenticationValues):
// players with their custom properties, rooms as the lobby lists them and as the local player sits in them.
using System;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer {
    public readonly bool isLocal;

    public PhotonPlayer(bool isLocal, int actorID, string name) {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name;
        customProperties = new Hashtable();
    }

    /// <summary>The actor number in the current room; -1 while the player is in no room.</summary>
    public int ID { get; internal set; }

    public string name { get; internal set; }

    public Hashtable customProperties { get; private set; }

    public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

    /// <summary>Merges the string-keyed entries (a null value removes the key) and reports the change to the scene.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet) {
        if (propertiesToSet == null) return;
        Hashtable changed = MergeProperties(propertiesToSet);
        PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, changed);
    }

    internal Hashtable MergeProperties(Hashtable propertiesToSet) {
        return RoomInfo.Merge(customProperties, propertiesToSet);
    }
}

public class RoomInfo {
    internal RoomInfo(string roomName, Hashtable properties) {
        name = roomName;
        customProperties = properties ?? new Hashtable();
    }

    public string name { get; private set; }
    public int playerCount { get; internal set; }
    public int maxPlayers { get; internal set; }
    public bool open { get; internal set; }
    public bool visible { get; internal set; }
    public Hashtable customProperties { get; private set; }

    /// <summary>Copies the string-keyed entries of changes into target (null removes) and returns those entries.</summary>
    internal static Hashtable Merge(Hashtable target, Hashtable changes) {
        var stringKeyed = new Hashtable();
        foreach (DictionaryEntry entry in changes)
            if (entry.Key is string) stringKeyed[entry.Key] = entry.Value;
        foreach (DictionaryEntry entry in stringKeyed) {
            if (entry.Value == null) target.Remove(entry.Key);
            else target[entry.Key] = entry.Value;
        }
        return stringKeyed;
    }
}

public class Room : RoomInfo {
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int lastActorID;

    public Room(string roomName, RoomOptions options) : base(roomName, new Hashtable()) {
        if (options == null) options = new RoomOptions();
        visible = options.isVisible;
        open = options.isOpen;
        maxPlayers = options.maxPlayers;
        if (options.customRoomProperties != null) Merge(customProperties, options.customRoomProperties);
        propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
    }

    public string[] propertiesListedInLobby { get; private set; }

    /// <summary>Merges the string-keyed entries (a null value removes the key); the server holds this same room.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet) {
        if (propertiesToSet == null) return;
        Hashtable changed = Merge(customProperties, propertiesToSet);
        PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed);
    }
}

public class RoomOptions {
    public bool isVisible = true;
    public bool isOpen = true;
    public int maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class AuthenticationValues {
    public AuthenticationValues() { AuthType = CustomAuthenticationType.None; }

    public AuthenticationValues(string userId) : this() { UserId = userId; }

    public CustomAuthenticationType AuthType { get; set; }

    /// <summary>The parameters for the custom authentication service, as a URL query string.</summary>
    public string AuthParameters { get; set; }

    public string UserId { get; set; }

    public void AddAuthParameter(string key, string value) {
        string separator = string.IsNullOrEmpty(AuthParameters) ? "" : "&";
        AuthParameters = AuthParameters + separator + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? "");
    }

    internal string GetAuthParameter(string key) {
        if (string.IsNullOrEmpty(AuthParameters)) return null;
        foreach (string pair in AuthParameters.Split('&')) {
            int equals = pair.IndexOf('=');
            if (equals > 0 && Uri.UnescapeDataString(pair.Substring(0, equals)) == key)
                return Uri.UnescapeDataString(pair.Substring(equals + 1));
        }
        return null;
    }
}
