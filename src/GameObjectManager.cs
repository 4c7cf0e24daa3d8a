/*
 * Spawns and removes the game's objects: networked players, enemies, projectiles, explosions and
 * generic objects through Photon, plus local-only weapon models loaded from resources. It is a
 * scene-surviving singleton component; the Instance getter builds a host GameObject on first use,
 * and Awake destroys any later copy. CreateLocalPlayer pulls the current champion, skin and
 * weapons from LoadoutManager, spawns the player, attaches an input strategy through
 * InputStrategyManager, and remembers the result as LocalPlayer. Removal goes through
 * DestroyGameObject, which only destroys networked objects this client owns.
 */
using Enums;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectManager : MonoBehaviour
{
    private Dictionary<int, GameObject> _players;
    private static GameObjectManager _instance;

    public static GameObjectManager Instance
    {
        get
        {
            // AddComponent runs Awake right away, which also assigns _instance and creates the
            // Players dictionary before this getter returns.
            if (_instance == null)
            {
                GameObject gameObj = new GameObject("GameObjectManager");
                _instance = gameObj.AddComponent<GameObjectManager>();
                _instance.tag = "Manager";
            }
            return _instance;
        }
    }

    /// <summary>
    /// Created empty in Awake; nothing in this class adds to it, so it holds whatever callers put
    /// in through this getter.
    /// </summary>
    public Dictionary<int, GameObject> Players
    {
        get
        {
            return _players;
        }
    }

    public GameObject LocalPlayer { get; private set; }

    public Player LocalPlayerComponent { get; private set; }

    public int LocalPlayerId { get; set; }

    /// <summary>
    /// Set up the singleton instance of this class
    /// </summary>
	void Awake()
    {
        // A second manager, for example one placed in a reloaded scene, removes its own GameObject
        // so that the first instance and its state survive.
        if (_instance != null && _instance != this && _instance.gameObject != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;

        _players = new Dictionary<int, GameObject>();

        // Keeps the manager, and any TimedDestroy coroutines running on it, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Create a network game object (non-player)
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <param name="position">Position</param>
    /// <param name="rotation">Rotation</param>
    /// <param name="data">This should match the format and data for the RPC call</param>
    public GameObject CreateObject(string filePath, Vector3 position, Quaternion rotation, params object[] data)
    {
        // A call that passes no data arguments gets an empty array, not null, so it takes the
        // second branch; only an explicit null skips the data.
        if (data == null)
        {
            return PhotonNetwork.Instantiate(filePath, position, rotation, 0);
        }
        return PhotonNetwork.Instantiate(filePath, position, rotation, 0, data);
    }

    /// <summary>
    /// CreateSceneObject must be called from the Master Client
    /// </summary>
    /// <returns>The scene object.</returns>
    /// <param name="filePath">File path.</param>
    /// <param name="position">Position.</param>
    /// <param name="rotation">Rotation.</param>
    /// <param name="data">Data.</param>
    public GameObject CreateSceneObject(string filePath, Vector3 position, Quaternion rotation, params object[] data)
    {
        // Instantiate a scene (non player) object to the network . Master Client only
        return PhotonNetwork.InstantiateSceneObject(filePath, position, rotation, 0, data);
    }

    public GameObject CreateEnemy(ChampionProfile profile, int level, Vector3 position, Quaternion rotation)
    {
        // Scene objects belong to the room rather than the caller. The instantiation data carries
        // the item id, then the level, and anything reading it depends on that order.
        GameObject enemy = PhotonNetwork.InstantiateSceneObject("Characters/" + profile.PrefabName, position, rotation, 0, profile.GameItemId, level);

        if (enemy == null)
        {
            Logger.Error("CreateEnemy(PlayerProfile) : enemy is null using prefab name: " + profile.PrefabName);
            return null;
        }

        return enemy;
    }

    public GameObject CreateLocalPlayer()
    {
        // Only one local player is kept; the previous one is removed first and is treated as
        // non-pooled.
        if (LocalPlayer != null)
        {
            DestroyGameObject(LocalPlayer, false);
        }

        ChampionProfile profile = LoadoutManager.Instance.GetCurrentPlayerProfile();
        WeaponProfile primaryWeaponProfile = LoadoutManager.Instance.GetEquippedWeapon(WeaponSlots.Primary);
        WeaponProfile secondaryWeaponProfile = LoadoutManager.Instance.GetEquippedWeapon(WeaponSlots.Secondary);
        SkinProfile skinProfile = LoadoutManager.Instance.GetEquippedSkin();

        GameObject player = null;

        // The skin overload adds the skin's item id as a third instantiation value; without a
        // skin, only item id and level are sent.
        if (skinProfile != null)
        {
            player = CreatePlayer(profile, skinProfile);
        }
        else
        {
            player = CreatePlayer(profile);
        }

        if (player == null)
        {
            Logger.Error("CreatePlayer(PlayerProfile, WeaponProfile): player GameObject is null.");
            return null;
        }

        LocalPlayer = player;
        LocalPlayerComponent = player.GetComponent<Player>();

        // The secondary weapon is picked up and equipped first and the primary last, so the
        // primary ends up equipped. Without a Player component no weapons are given.
        if (LocalPlayerComponent != null)
        {
            LocalPlayerComponent.Pickup(secondaryWeaponProfile);
            LocalPlayerComponent.Equip(secondaryWeaponProfile);

            LocalPlayerComponent.Pickup(primaryWeaponProfile);
            LocalPlayerComponent.Equip(primaryWeaponProfile);
        }

        // The listener is added only to the local player, so audio is heard from this client's own
        // character.
        player.AddComponent<AudioListener>();

        return player;
    }

    private GameObject CreatePlayer(ChampionProfile profile)
    {
        // Spawned at the origin with no rotation; placing the player is left to the caller.
        // ExperienceManager.PlayerCurrentLevel is sent as the second data value.
        GameObject player = PhotonNetwork.Instantiate("Characters/" + profile.PrefabName, Vector3.zero, Quaternion.identity, 0, profile.GameItemId, ExperienceManager.PlayerCurrentLevel);
        if (player == null)
        {
            Logger.Error("CreatePlayer(PlayerProfile) : player is null using prefab name: " + profile.PrefabName);
            return null;
        }
        // CreateStrategy also stores the new component as InputStrategyManager's current Strategy
        // and raises its change event.
        InputStrategyManager.Instance.CreateStrategy(player, profile.PlayerInputStrategyType);
        return player;
    }

    private GameObject CreatePlayer(ChampionProfile profile, SkinProfile skin)
    {
        GameObject player = PhotonNetwork.Instantiate("Characters/" + profile.PrefabName, Vector3.zero, Quaternion.identity, 0, profile.GameItemId, ExperienceManager.PlayerCurrentLevel, skin.GameItemId);

        if (player == null)
        {
            Logger.Error("CreatePlayer(PlayerProfile) : player is null using prefab name: " + profile.PrefabName);
            return null;
        }

        InputStrategyManager.Instance.CreateStrategy(player, profile.PlayerInputStrategyType);

        return player;
    }

    public GameObject CreateProjectile(WeaponProfile profile, Vector3 position, Vector3 rotation, Vector3 direction, ExitGames.Client.Photon.Hashtable serializedProjectileProperties, int ownerId, float damageModifier = 1f, bool criticalHit = false)
    {
        // The rotation arrives as Euler angles. Data order is item id, direction, damage modifier,
        // critical flag, serialized properties, owner id.
        GameObject go = PhotonNetwork.Instantiate("Projectiles/" + profile.ProjectilePrefabName, position, Quaternion.Euler(rotation), 0, profile.GameItemId, direction, damageModifier, criticalHit, serializedProjectileProperties, ownerId);

        return go;
    }

    public GameObject CreateExplosion(WeaponProfile profile, Vector3 position, int attackerId, float damageModifier = 1f, float radiusIncrease = 0f)
    {
        // Builds the path from the weapon's ExplosionPrefabName under Projectiles/ and passes it
        // to the overload below, so a different prefab can be given with the same profile.
        GameObject go = CreateExplosion("Projectiles/" + profile.ExplosionPrefabName, profile, position, attackerId, damageModifier, radiusIncrease);

        return go;
    }

    public GameObject CreateExplosion(string prefabName, WeaponProfile profile, Vector3 position, int attackerId, float damageModifier = 1f, float radiusIncrease = 0f)
    {
        // Explosions always spawn unrotated. The data carries item id, attacker id, damage
        // modifier and radius increase, in that order.
        GameObject go = PhotonNetwork.Instantiate(prefabName, position, Quaternion.identity, 0, profile.GameItemId, attackerId, damageModifier, radiusIncrease);
        return go;
    }

    public GameObject CreateWeapon(WeaponProfile profile)
    {
        // Weapon models are instantiated locally, not over the network, so each client builds its
        // own copy.
        GameObject weaponPrefab = ObmeLorResources.Instance.Load("Weapons/" + profile.WeaponPrefabName) as GameObject;

        if (weaponPrefab == null)
        {
            Logger.Error("CreateWeapon(WeaponProfile) : weaponPrefab is null using prefab name: " + profile.WeaponPrefabName);
            return null;
        }

        GameObject weapon = (GameObject)Instantiate(weaponPrefab);

        return weapon;
    }

    public GameObject CreateWeapon(MeleeWeaponProfile profile)
    {
        // Melee prefabs come from the MeleeWeapons folder and are found by WeaponName rather than
        // a prefab-name field.
        GameObject weaponPrefab = ObmeLorResources.Instance.Load("MeleeWeapons/" + profile.WeaponName) as GameObject;

        if (weaponPrefab == null)
        {
            Logger.Error("CreateMeleeWeapon(MeleeWeaponProfile): weaponPrefab is null using prefab name: " + profile.WeaponName);
            return null;
        }

        GameObject weapon = (GameObject)Instantiate(weaponPrefab);

        return weapon;
    }

    public void DestroyGameObject(GameObject gameObjectToDestroy, bool isPooledObject = false)
    {
        if (gameObjectToDestroy == null)
        {
            Logger.Warning("GameObjectManager: The gameObject you want to destroy is null");
            return;
        }

        // Having a PhotonView is what decides networked versus local destruction.
        PhotonView photonView = gameObjectToDestroy.GetComponent<PhotonView>();

        if (photonView != null)
        {
            // only the owner of the object can destroy it
            if (photonView.isMine)
            {
                // PhotonNetwork.Destroy removes the object for every client in the room. An object
                // owned by someone else is left untouched and nothing is logged.
                PhotonNetwork.Destroy(gameObjectToDestroy);
            }
        }
        else
        {
            Destroy(gameObjectToDestroy);
        }
    }

    public void DestroyGameObject(GameObject go, float time)
    {
        // The delay runs as a coroutine on this manager rather than on the target, so it still
        // fires even though the target is the one being destroyed.
        StartCoroutine(TimedDestroy(go, time));
    }

    private IEnumerator TimedDestroy(GameObject go, float time)
    {
        yield return new WaitForSeconds(time);
        // Goes through the null check again, since the object may already be gone after the wait.
        DestroyGameObject(go);
    }
}
