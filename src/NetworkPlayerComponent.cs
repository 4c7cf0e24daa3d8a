using System;
using System.Collections.Generic;
using UnityEngine;
using ObmeLor.Common;

[RequireComponent(typeof(EquipmentController))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Player))]
public partial class NetworkPlayerComponent : Photon.MonoBehaviour
{
	#region Constants

	// After this amount of time has elapsed with no new data from the server we
	// will start extrapolating
	private const double INTERPOLATION_PERIOD 	  = 0.2f;

	// We can extrapolate for a maximum of this amount of time, after that we
	// fall back to the latest correct position
	private const double MAX_EXTRAPOLATION_TIME = 0.25;

	// The minimum amount of data that we must have before we start extrapolating
	private const int MIN_NUM_TRANSFORM_STATES_TO_KEEP = 4; 

	// Photon RPC calls used to sync game values
	private const string PLAY_TAUNT_RPC 	  = "PlayTauntRPC";
	/// <summary>
	/// These strings must match the [PunRPC] method names below exactly, because Photon looks RPCs
	/// up by name.
	/// </summary>
	private const string UPDATE_PROFILE_RPC = "UpdateProfileRPC";
	private const string RESPAWNED_RPC 		  = "RespawnedRPC";
	#endregion

	#region Editor Fields

	[SerializeField]
	private CharacterController _characterController;
	[SerializeField]
	private EquipmentController _equipmentController;
	[SerializeField]
	private PhotonView _photonView;
	[SerializeField]
	private Player _playerScript;
	#endregion

	#region Private Fields

	/// <summary>
	/// Read through _playerScript on every access, so it follows any change of the player's
	/// animation component.
	/// </summary>
	private AnimationComponent _animationComponent { get { return _playerScript.PlayerAnimationComponent;} }

	private Enums.AnimationType _lowerBodyAnimation;
	private Enums.AnimationType _upperBodyAnimation;
	private Enums.AnimationType _fullBodyAnimation;

	// Assigned by player number
	private Identification _identification;

	// Client to server player values
	private Vector3 _correctVelocity;
	private Vector3 _correctLocalPosition;
	private Quaternion _correctLocalRotation;
	private bool _playDeath;
	private bool _weaponFired;

	// Used for extrapolation, we must keep TransformStates in a certain order
	// at all times in order for interpolation and extrapolation to function
	// properly.
	private List<TransformState> _transformHistory = new List<TransformState>();
	/// <summary>
	/// Set when a Death full-body animation arrives and cleared by RespawnedRPC; while set, no
	/// received states are recorded.
	/// </summary>
	private bool _pauseTransformRecording;
	private bool _currentlyExtrapolating;
	private double _extrapolationStartTime;
	private Vector3 _extrapolationPositionChangePerSecond;
	private double _lastPhotonFrameTime;
	#endregion

	#region Properites

	public bool IsChild
	{
		get
		{
			return transform.parent != null;
		}
	}
	#endregion

	#region Unity Methods 
	/// <summary>
	/// One received snapshot, stamped with the local PhotonNetwork.time when it arrived rather than
	/// when it was sent.
	/// </summary>
	public struct TransformState
	{
		public double serverTime;
		public Vector3 position;
		public Quaternion rotation;
	}

	private void Awake()
	{
		_characterController = _characterController != null ? _characterController : GetComponent<CharacterController>();
		_equipmentController = _equipmentController != null ? _equipmentController : GetComponent<EquipmentController>();
		_playerScript = _playerScript != null ? _playerScript : GetComponent<Player>();
		_photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

		// We need to be notified when photon players connect, this event
		// is registered to occur whenever we connect to a new player.
		PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent += PhotonPlayerConnected;

		if (_photonView != null && _photonView.owner != null)
		{
			// Reuses the owner's existing Identification and only registers a new one when none
			// exists.
			_identification = IdManager.Instance.GetPlayerId( _photonView.owner.ID );
			if (_identification == null)
			{
				_identification = IdManager.Instance.AddPlayer( _photonView.owner.ID, 
																			          _photonView.viewID, 
																			          _photonView.owner.name, 
																			          gameObject );
			}
		}
		else
		{
			Logger.Error("PhotonView or PhotonView.owner is null.");
		}

		if ( _playerScript != null ) 
		{
			_playerScript.IsMine = _photonView.isMine;
			// OwnerId falls back to -1 when no Identification was found or added.
			_playerScript.OwnerId = _identification != null ? _identification.UniqueId : -1;
			_playerScript.PlayerName = _photonView.owner != null ? _photonView.owner.name : "UNKNOWN";
			_playerScript.RespawnedEvent += HandlePlayerRespawn;
			_playerScript.CurrentTeamColor = GetTeamColor();
		}
	}

	/// <summary>
	/// Only raises a flag; it goes out with the next serialize and is then cleared, so several
	/// shots between sends arrive as one.
	/// </summary>
	private void HandleWeaponFire(bool animate)
	{
		_weaponFired = true;
	}

	/// <summary>
	/// Black when there is no view or the owner has no team.
	/// </summary>
	private Color GetTeamColor()
	{
		if (_photonView != null)
		{
			Team team = BBLGameManager.Instance.GetPlayerTeam(_photonView.ownerId);
			return team != null ? team.TeamColor : Color.black;
		}

		return Color.black;
	}

	/// <summary>
	/// Writes and reads must stay in the same order: position, rotation, three animation layers,
	/// two aim floats, fired flag.
	/// </summary>
	protected void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		// Sending all values the player could need from server.
		if (stream.isWriting) 
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(_playerScript.PlayerAnimationComponent.CurrentAnimationType(0));
			stream.SendNext(_playerScript.PlayerAnimationComponent.CurrentAnimationType(1));
			stream.SendNext(_playerScript.PlayerAnimationComponent.CurrentAnimationType(2));
			stream.SendNext(_playerScript.AimingRotation );
			stream.SendNext(_playerScript.AimingRotationY );
			stream.SendNext(_weaponFired );
			_weaponFired = false;
		}
		
		// Receive the values the player needs to sync their body parts by.
		else 
		{
			_correctPosition = (Vector3)stream.ReceiveNext();
            _correctRotation = (Quaternion)stream.ReceiveNext();
            
            // Layers 0, 1, 2 as sent are read as upper, lower and full body.
            _upperBodyAnimation = (Enums.AnimationType)stream.ReceiveNext();
            _lowerBodyAnimation = (Enums.AnimationType)stream.ReceiveNext();
            _fullBodyAnimation = (Enums.AnimationType)stream.ReceiveNext();

            // rotationX comes from AimingRotation and rotationY from AimingRotationY.
            float rotationX = (float)stream.ReceiveNext();
            float rotationY = (float)stream.ReceiveNext();
            bool weaponFired = (bool)stream.ReceiveNext();

            SyncPlayer(rotationX, rotationY);

            // It should be safe to call the weapon fire handler from this class
            // because a non-local player will not have an Input Strategy or
            // Fire Weapon Strategy.
            if (weaponFired && _equipmentController.CurrentWeapon != null && _equipmentController.CurrentWeapon.WeaponModelComponent != null)
            {
            	_equipmentController.CurrentWeapon.WeaponModelComponent.HandleWeaponFire(null);
            }

            // On death the body snaps to the last received pose and the history is dropped, so
            // nothing is smoothed across the death. Recording stays off until RespawnedRPC.
            if (_fullBodyAnimation == Enums.AnimationType.Death)
            {
            	_pauseTransformRecording = true;
            	transform.position = _correctPosition;
            	transform.rotation = _correctRotation;
            	_transformHistory.Clear();
            }

            if (!_pauseTransformRecording)
            {
	            // Record this packet to keep track of our interpolation/extrapolation values.
	            var transformState = new TransformState();
	            transformState.position = _correctPosition;
	            transformState.rotation = _correctRotation;
	            // Stamped with the time of receipt; Interpolate compares against the same clock.
	            transformState.serverTime = PhotonNetwork.time;

	            _transformHistory.Add( transformState );
           	}
		}
	}

	/// <summary>
	/// This allows this player script to syncronize all animations
	/// and rotations locally.
	/// </summary>
	private void SyncPlayer(float rotationX, float rotationY)
	{
		// A dead player keeps only its full-body animation; upper and lower are reset to None.
		if (_playerScript != null && _playerScript.PlayerAnimationComponent != null) 
		{
			if (!_playerScript.IsAlive) 
			{
				_upperBodyAnimation = Enums.AnimationType.None;
				_lowerBodyAnimation = Enums.AnimationType.None;
			}
			_playerScript.PlayerAnimationComponent.SyncAnimation( _upperBodyAnimation, 
																													 _lowerBodyAnimation,
																													 _fullBodyAnimation);

			_playerScript.SetAngleController( rotationX, rotationY );
		}
	}

	//Disables necessary components and
	//gives authority to the client if it is mine.
	private void Start()
	{
		// Remote copies lose input, gravity and camera, so they move only through received states.
		if (!_photonView.isMine)
		{
			Destroy(GetComponent<InputStrategyBase>());
			GetComponent<CharacterMotor>().movement.gravity = 0;
			Camera characterCamera = GetComponentInChildren<Camera>();
			if (characterCamera != null)
			{
				characterCamera.enabled = false;
			}
		}

		else if (_photonView.isMine)
		{
			_playerScript.TauntStart += PlayTaunt;
			if (_equipmentController != null && _equipmentController.CurrentWeapon != null)
			{
				_equipmentController.CurrentWeapon.OnWeaponFire += HandleWeaponFire;
			}
		}
	}

	private void PlayTaunt()
	{
		// Sent to other clients only, carrying the selected taunt index.
		_photonView.RPC(PLAY_TAUNT_RPC, PhotonTargets.Others, new object[]{ _playerScript.SelectedTauntIndex } );
	}

	// Updates OTHER characters' transforms
	private void Update()
	{
		// Needs more than two recorded states before smoothing; until then Update leaves the
		// transform alone.
		if (!_photonView.isMine && !_playDeath && _transformHistory.Count > 2)
		{
			// First try to interpolate between our last server packets.
			// These should be the normal
			if (Interpolate()) 
			{
				_currentlyExtrapolating = false;
			}
			// If we could not interpolate, we should extrapolate.
			// If that fails too we haven't yet received enough
			// packets from the server. We can use the latest correct
			// position until we receive new data, then we will start
			// interpolating and extrapolating between states again.
			else if (!Extrapolate()) 
			{
				transform.position = _correctPosition;
				transform.rotation = _correctRotation;
			}
		}
	}

	/// <summary>
	/// Attempts to interpolate a position and rotation based upon server data.
	/// Return true if the interpolation can take place, meaning there is
	/// server data available.
	/// </summary>
	private bool Interpolate()
	{
		bool interpolated = false;
		// Renders 0.2 s in the past so that a received state usually lies on each side. At time
		// 10.0 it renders 9.8; states at 9.75 and 9.85 give a blend factor of 0.5.
		var renderingTime = PhotonNetwork.time - INTERPOLATION_PERIOD;
		var closestTransformIndex = 0;

		// Find the closest time match to our rendering time
		while (closestTransformIndex < _transformHistory.Count 
				&& _transformHistory[ closestTransformIndex ].serverTime < renderingTime) 
		{
			closestTransformIndex++;
		}

		// Lerp to our rendering time
		if (closestTransformIndex != 0 && 
				closestTransformIndex != _transformHistory.Count) 
		{
			// Index 0 means every state is newer than the render time, and Count means every state
			// is older. In both cases interpolation fails and Extrapolate is tried.
			TransformState lastPositionPacket = _transformHistory[closestTransformIndex - 1];
			TransformState nextPositionPacket = _transformHistory[closestTransformIndex];

			double packetInterval = nextPositionPacket.serverTime - lastPositionPacket.serverTime;

			transform.position = Vector3.Lerp( lastPositionPacket.position, 
													   						 nextPositionPacket.position, 
													   						 (float) ( ( renderingTime - lastPositionPacket.serverTime ) / packetInterval ) );
			transform.rotation = Quaternion.Lerp( lastPositionPacket.rotation, 
														   					  nextPositionPacket.rotation, 
														   					  (float) ( ( renderingTime - lastPositionPacket.serverTime ) / packetInterval ) );
			interpolated = true;
		}

		// Delete old states
		DiscardOldTransformStates( renderingTime );

		return interpolated;
	}

	/// <summary>
	/// Cleans out the transform history to conserve memory and prevent
	/// unnessecary updates.
	/// </summary>
	/// <param name="renderingTime">Time at which we can start deleting transforms from.</param>
	private void DiscardOldTransformStates( double renderingTime )
	{
		// Starts at Count - 5, so the newest four states are never removed. Among older states
		// before renderingTime - 0.2, the newest one is kept as the lower bracket. For example,
		// renderingTime 9.8 gives a cutoff of 9.6.
		List<int> indicesToRemove = new List<int>();
		bool firstPacketFound = false;

		// We skip the latest states, since we can probably extrapolate from them
		// if neccessary. We iterate through our transform history and keep track of the index
		// because it will be easier to remove them space if there are order changes to the list.
		for (int iter = _transformHistory.Count - 5; iter >= 0; --iter) 
		{
			if (_transformHistory[ iter ].serverTime < renderingTime - INTERPOLATION_PERIOD ) 
			{
				if ( !firstPacketFound ) 
				{
					firstPacketFound = true;
				}
				else 
				{
					indicesToRemove.Add( iter );
				}
			}
		}

		// Indices were collected from high to low, so each RemoveAt leaves the remaining indices
		// valid.
		foreach ( var index in indicesToRemove ) {
			_transformHistory.RemoveAt( index );
		}
	}

	/// <summary>
	/// Attempts to extrapolate this object's position based upon the average
	/// of its last movements. Extrapolation is validated by the MAX_EXTRAPOLATION_TIME.
	/// </summary>
	/// <returns>returns true if extrapolation can take place, false if the player has stopped moving (or timed out).</returns>
	private bool Extrapolate()
	{
		// Velocity is computed once, when extrapolation starts. Each frame then moves by velocity
		// times the elapsed time. After 0.25 s it returns false and Update snaps to the last
		// received pose.
		bool extrapolated = false;

		// Start extrapolation if we weren't already
		if ( !_currentlyExtrapolating ) 
		{
			// Reset to false only when Interpolate succeeds, so a new run re-averages the
			// velocity.
			_currentlyExtrapolating = true;
			_extrapolationStartTime = PhotonNetwork.time;

			// We determine a velocity based upon the last received transform histories.
			_extrapolationPositionChangePerSecond = AverageLatestPositionsIntoVelocity();
			_lastPhotonFrameTime = PhotonNetwork.time;
		}

		// Update our position based upon our velocity, validate with MAX_EXTRAPOLATION_TIME
		if ((PhotonNetwork.time - _extrapolationStartTime) < MAX_EXTRAPOLATION_TIME) 
		{
			// Lerp by velocity
			var timePassedSinceLastFrame = PhotonNetwork.time - _lastPhotonFrameTime;
			transform.position += _extrapolationPositionChangePerSecond * (float)timePassedSinceLastFrame;

			_lastPhotonFrameTime = PhotonNetwork.time;
			extrapolated = true;
		}

		return extrapolated;
	}

	/// <summary>
	/// Averages the latest transform states into a velocity vector,
	/// this should be done when we start extrapolating the players
	/// position.
	/// </summary>
	/// <returns>The latest positions into velocity.</returns>
	private Vector3 AverageLatestPositionsIntoVelocity()
	{
		// Average the latest positions
		Vector3 positionChange = Vector3.zero;
		double interval = 0.0;

		// The summed steps telescope to (last - first) / (tLast - tFirst). Positions 0, 1, 3 at
		// times 0, 0.1, 0.2 give 3 / 0.2 = 15 units per second.
		for (int iter = 0; iter < _transformHistory.Count - 1; ++iter) 
		{
			// Find the change in position and the time elapsed.
			positionChange += _transformHistory[ iter + 1 ].position - _transformHistory[ iter ].position;
			interval += _transformHistory[ iter + 1 ].serverTime - _transformHistory[ iter ].serverTime;
		}
		return positionChange / (float)interval;
	}

	/// <summary>
	/// During an instantiation by Photon we want to set the player instance
	/// attributes based upon the parameters passed via
	/// PhotonNetwork.Instantiate();
	/// </summary>
	/// <param name="info">Photon constructed info object.</param>
	private void OnPhotonInstantiate(PhotonMessageInfo info)
	{	
		// Resolves its components itself instead of relying on Awake having filled them.
		_equipmentController = _equipmentController != null ? _equipmentController : GetComponent<EquipmentController>();
		if (info != null && info.sender != null)
		{
			// PlayerId is the actor ID of the client that instantiated this player.
			_equipmentController.PlayerId = info.sender.ID;
		}

		_photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

		// instantiationData is read as [profile label, level, skin label], each entry used only if
		// the array is long enough.
		if (_photonView.instantiationData != null)
		{
			// The first value in instantiationData is expected to be the profile
			// label associated with player character profile
			if (_photonView.instantiationData.Length > 0)
			{
				var profileLabel = _photonView.instantiationData[0].ToString();
				var profile = ProfileManager.Instance.GetPlayerProfile( profileLabel );

				if (profile != null) 
				{
					// This call will populate the profile and set the model (including armor).
					_playerScript.Populate( profile, profile.MaxHealth );
				}
			}

			if (_photonView.instantiationData.Length > 1)
			{
				System.Nullable<int> level = Parsers.ParseInt( _photonView.instantiationData[1] );
				if ( level != null )
				{
					// Level is clamped to 0..LevelCap; an unparseable level leaves Level
					// unchanged.
					_playerScript.Level = Mathf.Clamp( (int)level, 0, ExperienceManager.LevelCap );
				}
			}

			if (_photonView.instantiationData.Length > 2)
			{
				SkinProfile skin = ProfileManager.Instance.GetSkinProfile(_photonView.instantiationData[2] as string);
				_playerScript.SetupCharacterModel( skin );
			}
			else
			{
				// With no skin entry the model is set up with null. When instantiationData itself
				// is null, SetupCharacterModel is not called here.
				_playerScript.SetupCharacterModel( null );
			}
		}

		// Armor comes from the owner's "Loadout" custom property, and the team color is refreshed
		// alongside it.
		if (_photonView.owner.customProperties.ContainsKey("Loadout"))
		{
			string dataString = _photonView.owner.customProperties["Loadout"] as string;
			Loadout loadout = new Loadout(dataString);
			_playerScript.SetupArmor(loadout.Armor);
			_playerScript.CurrentTeamColor = GetTeamColor();

		}
	}

	/// <summary>
	/// Only the owner pushes its health and profile to a newly connected player, because that
	/// player missed the earlier state.
	/// </summary>
	private void PhotonPlayerConnected(PhotonPlayer connectedPlayer)
	{
		if ( _photonView != null && _photonView.isMine )
		{
			Health healthComponent = GetComponent<Health>();
			if ( healthComponent != null ) 
			{
				healthComponent.UpdateHealth();
			}

			if (_playerScript != null && _playerScript.Profile != null)
			{
				// Sent to the new player alone; the arguments must match UpdateProfileRPC(string,
				// float), with GameItemId used as the profile label.
				_photonView.RPC(UPDATE_PROFILE_RPC, connectedPlayer, 
						new object[]{ _playerScript.Profile.GameItemId, _playerScript.CurrentHealth } );
			}
		}
	}

	private void OnDestroy()
	{
		if (_photonView.isMine && _playerScript != null )
		{
			_playerScript.TauntStart -= PlayTaunt;
		}
	}

	/// <summary>
	/// Tells other clients to resume recording and snap to the respawn pose.
	/// </summary>
	private void HandlePlayerRespawn()
	{

		_photonView.RPC( RESPAWNED_RPC, PhotonTargets.Others );
	}

	#endregion

	#region RPCs
	[PunRPC]
	private void PlayTauntRPC(int tauntIndex)
	{
		if (_playerScript != null) 
		{
			_playerScript.Taunt();
		}
	}

	[PunRPC]
	private void UpdateProfileRPC( string playerProfileLabel, float currentHealth )
	{
		var playerProfile = ProfileManager.Instance.GetPlayerProfile( playerProfileLabel );
		if (playerProfile != null) 
		{
			_playerScript = _playerScript != null ? _playerScript : GetComponent<Player>();

			if (_playerScript != null) 
			{
				_playerScript.Populate( playerProfile, currentHealth );
			}
		}
	}

	/// <summary>
	/// Team membership is decided by comparing team colors; ids outside the three cases do nothing.
	/// </summary>
	[PunRPC]
	private void TeamSpeakRPC(int id)
	{
		// Make sure the player this script is attached to is on the local player's team
		// Make sure there's an emoticon display for the local player
		if (GameObjectManager.Instance.LocalPlayerComponent != null 
			&& _playerScript != null 
			&& _playerScript.CurrentTeamColor == GameObjectManager.Instance.LocalPlayerComponent.CurrentTeamColor) 
		{

			// Update the emoticon and play a sound if the player is on the team
			switch((Enums.EmoteIcons)id) 
			{
			case Enums.EmoteIcons.Follow:
				_playerScript.ShowEmoteIcon(Enums.EmoteIcons.Follow);
				_playerScript.PlaySound(Enums.AudioEventType.TeamSpeak1);
				break;
			case Enums.EmoteIcons.Help:
				_playerScript.ShowEmoteIcon(Enums.EmoteIcons.Help);
				_playerScript.PlaySound(Enums.AudioEventType.TeamSpeak2);
				break;
			case Enums.EmoteIcons.Ping:
				_playerScript.ShowEmoteIcon(Enums.EmoteIcons.Ping);
				_playerScript.PlaySound(Enums.AudioEventType.TeamSpeak3);
				break;
			}
		}
	}

	[PunRPC]
	private void RespawnedRPC()
	{
		// The history was cleared at death, so recording restarts from the respawn pose.
		_pauseTransformRecording = false;
		transform.position = _correctPosition;
		transform.rotation = _correctRotation;
		_playerScript.CreateRespawnShield();
	}
	#endregion
}
