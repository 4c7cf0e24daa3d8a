/*
 * Networks a capture-the-flag flag: its PhotonView sends pickup, drop and reset RPCs to all
 * clients, and each client applies them to its own copy. Instantiation data gives the spawn point
 * and owning team. Only the local player's collision sends an RPC, so the client that owns the
 * touching player decides each pickup or return. While the flag is carried, Update keeps it on the
 * carrier's back and it follows the carrier's visibility. Dropping or resetting calls SetPosition
 * to detach it, and a drop snaps it to the ground or resets it when no ground is found.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using Logger = ObmeLor.Common.Logger;

public class Flag : MonoBehaviour
{
    private const string PICKED_UP_FLAG_MESSASGE = "{0} picked up {1}'s flag.";
    private const string DROPPED_FLAG_MESSAGE = "{0} dropped {1}'s flag.";
    private const string RESET_FLAG_MESSAGE = "{0} reset {1}'s flag. WOOT!";
    private const string RESET_FLAG_BOUNDS_MESSAGE = "{0} flag dropped out of bounds";

    private const string PICK_UP_FLAG_RPC = "PickupFlag";
    private const string RESET_FLAG_RPC = "ResetFlagPosition";
    private const string DROP_FLAG_RPC = "DropFlag";

    private const float FLAG_BACKWARD_OFFSET = 0.4f;
    private const int MAX_RAYCAST_LENGTH = 10;

    //This offset angle is to adjust the model to be rotated in the correct position on the player's back.
    private static readonly Vector3 FLAG_ROTATION_OFFSET = new Vector3(0, 65, 0);

    /// <summary>
    /// The snap ray starts one unit above the flag, so ground at the flag's own height is still
    /// hit.
    /// </summary>
    private Vector3 _rayCastOffset = new Vector3(0, 1, 0);

    [SerializeField]
    private LayerMask _layerToSnapTo;

    private PhotonView _photonView;

    private Transform _carrierTransform;
    /// <summary>
    /// Offset from the pickup RPC, half the carrier's height upward, added each frame in Update.
    /// </summary>
    private Vector3 _positionOffset;
    private Transform _transform;

    private System.Action<Flag, GameObject> _pickupCallback;
    private System.Action<Flag> _droppedCallback;

    public int TeamId
    {
        get;
        set;
    }

    public Vector3 FlagSpawn
    {
        get;
        set;
    }

    public bool IsDropped
    {
        get;
        set;
    }

    public bool IsPickedUp
    {
        get;
        set;
    }

    public int PhotonViewId
    {
        get { return _photonView.viewID; }
    }

    void Start()
    {
        _photonView = GetComponent<PhotonView>();
        _transform = transform;
    }

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // OnPhotonInstantiate can run before Start, so the PhotonView is fetched here too.
        _photonView = _photonView ?? GetComponent<PhotonView>();
        if (_photonView != null && _photonView.instantiationData != null)
        {
            // Element 0 is the spawn position and element 1 the team id; shorter data leaves the
            // defaults.
            if (_photonView.instantiationData.Length > 0)
            {
                this.FlagSpawn = (Vector3)_photonView.instantiationData[0];
            }
            if (_photonView.instantiationData.Length > 1)
            {
                this.TeamId = ObmeLor.Common.Parsers.ParseInt(_photonView.instantiationData[1]).Value;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Player player = other.GetComponent<Player>();
            if (player == null)
            {
                Logger.Error("Player is null.");
                return;
            }

            // Only the client that owns the touching player acts, and it broadcasts the result.
            if (GameObjectManager.Instance.LocalPlayer == other.gameObject)
            {
                if (player.IsAlive)
                {
                    // Check the value of our team id.
                    Hashtable hashTable = PhotonNetwork.player.customProperties;
                    object teamProperty = hashTable["Team"];
                    // Compares the flag's team with the Team custom property of the local Photon
                    // player.
                    bool isPlayersTeam = (this.TeamId == (int)teamProperty);

                    // Touching an enemy flag that nobody carries picks it up; touching one's own
                    // flag returns it only when it lies dropped.
                    if (!isPlayersTeam && !IsPickedUp)
                    {
                        AddOnDeathHandler(player);

                        if (_photonView != null)
                        {
                            //If the flag was not instantiated on the player, it looks like it sits on his head
                            //because the player is looking down. This position offset is used in the Update function to
                            //position the flag on the player's head if the player is looking down. If the player is looking
                            // up, the flag is in the correct position.
                            Vector3 positionOffset = new Vector3(0f, player.Height / 2, 0f);

                            PhotonView photonView = other.gameObject.GetPhotonView();
                            if (photonView != null)
                            {
                                _photonView.RPC(PICK_UP_FLAG_RPC, PhotonTargets.All, photonView.viewID, positionOffset);
                            }
                        }
                    }
                    else if (isPlayersTeam && IsDropped)
                    {
                        // We are returning our flag.
                        if (_photonView != null)
                        {
                            _photonView.RPC(RESET_FLAG_RPC, PhotonTargets.All, other.gameObject.GetPhotonView().viewID);
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        if (_carrierTransform != null)
        {
            // Example: a carrier at the origin facing +z with offset (0, 1, 0) puts the flag at
            // (0, 1, -0.4), just behind the carrier.
            _transform.position =
                _carrierTransform.position +
                _positionOffset +
                _carrierTransform.forward * -FLAG_BACKWARD_OFFSET;

            // The carrier's Euler angles plus 65 degrees on y turn the model to lie along the
            // back.
            _transform.localEulerAngles = _carrierTransform.rotation.eulerAngles + FLAG_ROTATION_OFFSET;
        }
    }

    public void SetPosition(Vector3 position)
    {
        // Detaching first unsubscribes from the old carrier's visibility changes.
        if (_carrierTransform != null)
        {
            Player carrier = _carrierTransform.GetComponent<Player>();
            if (carrier != null)
            {
                carrier.OnChangeVisible -= SetFlagVisibility;
            }
        }
        _carrierTransform = null;
        transform.position = position;
    }

    public void AddOnDeathHandler(Player player)
    {
        if (player != null)
        {
            player.OnDeathEvent += PlayerDied;
        }
    }

    public void SetupVisibility(Player player)
    {
        if (player != null)
        {
            player.OnChangeVisible += SetFlagVisibility;
            // Applies the carrier's current visibility at once, then follows its changes.
            SetFlagVisibility(player.IsVisible);
        }
    }

    public void PlayerDied(DamageInfo info)
    {
        GameObject player = GameObjectManager.Instance.LocalPlayer;
        if (player != null)
        {
            Health health = player.GetComponent<Health>();
            if (health != null)
            {
                health.OnDeath -= PlayerDied;

                Player playerComp = player.GetComponent<Player>();
                if (playerComp != null)
                {
                    playerComp.OnChangeVisible -= SetFlagVisibility;
                }
            }
        }

        // A death by any damage other than suicide drops the flag at the player's position raised
        // by the player's height; a suicide shows the flag and sends it back to its spawn.
        if (_photonView != null)
        {
            // The flag is dropped unless the player has suicided.
            if (info.TypeOfDamage != Enums.DamageType.BySuicide)
            {
                // Drop the flag
                Player localPlayer = GameObjectManager.Instance.LocalPlayer.GetComponent<Player>();
                Vector3 dropPosition = GameObjectManager.Instance.LocalPlayer.transform.position +
                    new Vector3(0, localPlayer.Height, 0);

                string playerName = localPlayer.GetComponent<PhotonView>().owner.name;

                _photonView.RPC(DROP_FLAG_RPC, PhotonTargets.All, dropPosition, playerName);
            }
            // Bring the flag back to the base.
            else
            {
                SetFlagVisibility(true);

                // Resetting with -1 means no returning player, so ResetFlagPosition shows the
                // out-of-bounds announcement and skips FlagReturnedByPlayer.
                IsPickedUp = false;

                // Reset our flag.
                _photonView.RPC(RESET_FLAG_RPC, PhotonTargets.All, -1);
            }
        }
    }

    public void SetFlagVisibility(bool visable)
    {
        // Toggles every renderer under the flag, so child meshes hide and show together.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = visable;
        }
    }

    public void RegisterEvents(System.Action<Flag, GameObject> pickupCallback, System.Action<Flag> dropCallback)
    {
        _pickupCallback = pickupCallback;
        _droppedCallback = dropCallback;
    }

    private void SnapToGround()
    {
        Vector3 oldPosition = transform.position;
        RaycastHit hit;
        Ray ray = new Ray(oldPosition + _rayCastOffset, Vector3.down);
        // The ray is cast down at most 10 units against _layerToSnapTo; a hit keeps x and z and
        // takes the ground's y.
        if (Physics.Raycast(ray, out hit, MAX_RAYCAST_LENGTH, _layerToSnapTo.value))
        {
            oldPosition = new Vector3(oldPosition.x, hit.point.y, oldPosition.z);
        }
        else
        {
            // We failed to set the flag down. We are going to send it back to default position.
            if (_photonView != null && _photonView.isMine)
            {
                // Only the flag's owner sends the reset, so a miss produces one reset RPC rather
                // than one per client; until it arrives the flag stays where it was.
                _photonView.RPC(RESET_FLAG_RPC, PhotonTargets.All, -1);
            }
            return;
        }
        transform.position = oldPosition;
    }

    [PunRPC]
    private void PickupFlag(int viewId, Vector3 position)
    {
        // These flags are set on every client before the carrier lookup, so they change even if
        // the carrier's view is not found.
        IsDropped = false;
        IsPickedUp = true;

        PhotonView photonView = PhotonView.Find(viewId);
        if (photonView != null && photonView.gameObject != null)
        {
            GameObject gameObj = photonView.gameObject;
            //If the flag was not instantiated on the player, it looks like it sits on his head
            //because the player is looking down. This position offset is used in the Update function to
            //position the flag on the player's head if the player is looking down. If the player is looking
            // up, the flag is in the correct position.
            _carrierTransform = gameObj.transform;
            _positionOffset = position;

            Player pickupPlayer = gameObj.GetComponent<Player>();

            SetupVisibility(pickupPlayer);

            // SHOW SOME ANNOUNCEMENT THAT SOMEONE PICKED UP THE FLAG
            PhotonPlayer photonPlayer = photonView.owner;

            Team team = BBLGameManager.Instance.GetPlayerTeam(photonPlayer.ID);
            // Picking up one's own flag is only logged; the pickup still proceeds.
            if (team != null && team.TeamId == TeamId)
            {
                Logger.Error("We picked up our own flag!");
            }

            BBLGameManager.Instance.MakeAnnouncement(string.Format(PICKED_UP_FLAG_MESSASGE, photonPlayer.name, Team.GetTeamColorNameFromID(this.TeamId)));

            if (_pickupCallback != null)
            {
                _pickupCallback(this, gameObj);
            }
        }
    }

    [PunRPC]
    private void DropFlag(Vector3 position, string playerName)
    {
        SetFlagVisibility(true);

        // SetPosition detaches the flag from its carrier before SnapToGround settles it.
        this.SetPosition(position);

        IsDropped = true;
        IsPickedUp = false;

        SnapToGround();

        BBLGameManager.Instance.MakeAnnouncement(string.Format(DROPPED_FLAG_MESSAGE, playerName, Team.GetTeamColorNameFromID(TeamId)));

        if (_droppedCallback != null)
        {
            _droppedCallback(this);
        }
    }

    [PunRPC]
    private void ResetFlagPosition(int viewId)
    {
        IsDropped = false;
        IsPickedUp = false;
        // Every reset goes to FlagSpawn, the point from instantiation data.
        this.SetPosition(this.FlagSpawn);

        // A real view id names the player who returned the flag; that player is announced and
        // reported to the game manager.
        if (viewId != -1)
        {
            PhotonView photonView = PhotonView.Find(viewId);
            if (photonView != null)
            {
                PhotonPlayer photonPlayer = photonView.owner;

                BBLGameManager.Instance.MakeAnnouncement(string.Format(RESET_FLAG_MESSAGE, photonPlayer.name, Team.GetTeamColorNameFromID(TeamId)));
            }

            BBLGameManager.Instance.FlagReturnedByPlayer(this, viewId);
        }
        else
        {
            BBLGameManager.Instance.MakeAnnouncement(string.Format(RESET_FLAG_BOUNDS_MESSAGE, Team.GetTeamColorNameFromID(TeamId)));
        }
    }
}
