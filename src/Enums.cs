/*
 * Declares global enums for networking and Photon lobby settings, login, chat-filter masks and UI
 * options; the byte-backed ones must keep every value within 0 to 255.
 */
using UnityEngine;

public enum CloudRegionCode
{
	eu = 0,
	us = 1,
	asia = 2,
	jp = 3,
	/// <summary>
	/// au is 5 and none is 4, so numeric order differs from declaration order; casting 4 gives
	/// none.
	/// </summary>
	au = 5,
	none = 4
}
[System.Flags] public enum CloudRegionFlag
{
    eu = 1 << 0,
    us = 1 << 1,
    asia = 1 << 2,
    jp = 1 << 3,
    /// <summary>
    /// One bit per region, so eu | us is 3; au is 16, so 1 &lt;&lt; (int)CloudRegionCode.au, which
    /// is 32, matches no flag.
    /// </summary>
    au = 1 << 4,
}
public enum ConnectionState
{
    Disconnected,
	Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}
public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, None = 255 }
public enum GridType { GameMode, LevelName }
internal enum JoinType { CreateGame, JoinGame, JoinRandomGame, JoinOrCreateOnDemand }
public enum LobbyType  : byte { Default = 0, SqlLobby = 2}  // info: keep in sync with Photon Cloud server side logic

public enum LoginMethod { DeviceID, Facebook, Playfab, Email }
[System.Flags] public enum ManagerMask
{
	None = 0,
	/// <summary>
	/// All is the single bit 1, not the union of the others; BadWord | Domain is 6 and excludes
	/// All.
	/// </summary>
	All = 1 << 0,
	BadWord = 1 << 1,
	Domain = 1 << 2,
	Capitalization = 1 << 3,
	Punctuation = 1 << 4,
}
public enum MatchMakingState { None, Lobby, Connecting, FindingRoom, CreatingRoom, JoiningRoom}
public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }
public enum OnSerializeRigidBody { OnlyVelocity, OnlyAngularVelocity, All }
public enum OnSerializeTransform { OnlyPosition, OnlyRotation, OnlyScale, PositionAndRotation, All }
public enum OwnershipOption { Fixed, Takeover, Request}
public enum PhotonLogLevel { ErrorsOnly, Informational, Full }
public enum ServerConnection { MasterServer, GameServer, NameServer }
public enum UICanvasType
{
	Main,
	Popup
}

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange };
public enum ElementMode { Default, Rand }
