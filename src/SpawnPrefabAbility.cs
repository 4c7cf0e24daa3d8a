/*
 * Spawns an ability prefab, optionally after a SpawnDelay taken from the profile. Without a
 * ParentTransform, only the owning player's instance asks GameObjectManager to create it at the
 * ability's or the hand's pose, with an aim direction and potency multiplier. With a
 * ParentTransform, each instance loads the prefab locally once and attaches it at the parent's
 * origin. It then hands the object the player and profile and can give it a timed self-destroy.
 * Only this locally attached object is remembered and destroyed on death.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;


public class SpawnPrefabAbility : AbilityBase
{
    public float TimeToLive { get; set; }
    public string PrefabName  { get; set; }
    public Transform ParentTransform { get; set; }
    public bool IsAimed { get; set; }

    private GameObject _loadedPrefab;

    private GameObject _spawnedGameObject;
    
    /// <summary>
    /// Stored in a field, so once a profile sets a delay it stays in effect for later uses.
    /// </summary>
    private float _spawnDelay = 0f;

    private const string WEAPON_DAMAGE_LABEL = "weapondamage";

    public override void Use()
    {  
        if (this.Profile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.SpawnDelay))
        {
            // Parsed with invariant culture, so "0.5" means half a second on every locale.
            _spawnDelay = float.Parse(this.Profile.PropertyValues[Enums.GameItemAttributeTypes.SpawnDelay], CultureInfo.InvariantCulture);
        }

        // A delay of zero or less spawns immediately in the same call.
        if (_spawnDelay > 0f)
        {
            StartCoroutine(SpawnDelayRoutine());
        }
        else
        {
            Spawn();
        }
    }

    private IEnumerator SpawnDelayRoutine()
    {
        yield return new WaitForSeconds(_spawnDelay);

        Spawn();
    }

    protected override void OnDeathHandler(DamageInfo info)
    {
        base.OnDeathHandler(info);
        // Only the most recent locally attached object is tracked; objects created through
        // GameObjectManager are not destroyed here.
        if (this._spawnedGameObject != null)
        {
            Destroy(_spawnedGameObject);
        }
    }

    private void Spawn()
    {
        // An empty name stops both spawn paths before anything is loaded or created.
        if (string.IsNullOrEmpty(PrefabName))
        {
            Logger.Error("could not spawn prefab for ability, prefab name is empty. Ability Label: " + Profile.GameItemId);
            return;
        }

        if (ParentTransform == null)
        {
            // Non-owning clients create nothing on this path.
            if (this._player.IsMine)
            {
                Quaternion rotation = this.transform.rotation;
                Vector3 position = this.transform.position;
                Vector3 projectileDirection = Vector3.zero;
                // Starts from the player's ability potency; by default it uses the ability
                // transform's pose with no direction.
                float potencyMultiplier = Controller.AbilityPotencyMultiplier;

                // Aiming needs a current weapon; otherwise the damage properties are ignored and
                // the default pose is kept.
                if (this.IsAimed && this._player.EquipmentControllerComponent.CurrentWeapon != null)
                {
                    rotation = this._player.CharacterModelComponent.HandTransform.rotation;
                    position = this._player.CharacterModelComponent.HandTransform.position;
                    projectileDirection = this._player.EquipmentControllerComponent.CurrentWeapon.GetAimingDirection();

                    // if there's a damage multiplier on spawned object, multiply it by the player's ability potency multiplier
                    if (this.Profile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.Damage))
                    {
                        // Example: potency 1.2 and Damage "2" give 2.4. If
                        // MultipliesDamageByCurrentWeapon is "true" and the weapon's modified
                        // damage is 15, the result is 36.
                        potencyMultiplier *= float.Parse(this.Profile.PropertyValues[Enums.GameItemAttributeTypes.Damage], CultureInfo.InvariantCulture);

                        if (this.Profile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.MultipliesDamageByCurrentWeapon)
                            && bool.Parse(this.Profile.PropertyValues[Enums.GameItemAttributeTypes.MultipliesDamageByCurrentWeapon]))
                        {
                            potencyMultiplier *= this._player.EquipmentControllerComponent.CurrentWeapon.Damage.ModifiedValue;
                        }
                    }
                }

                // Tags the object with the item id and the player's OwnerId so the created object
                // can be tied to its ability and owner.
                GameObjectManager.Instance.CreateObject("Abilities/" + this.PrefabName,
                                                        position,
                                                        rotation,
                                                        this.Profile.GameItemId,
                                                        projectileDirection,
                                                        potencyMultiplier,
                                                        this._player.OwnerId);
            }
        }
        else
        {
            // Cached after the first successful load; a failed load returns before instantiating
            // and is retried on the next spawn.
            if (this._loadedPrefab == null)
            {
                this._loadedPrefab = ObmeLorResources.Instance.Load("Abilities/" + PrefabName) as GameObject;

                if (this._loadedPrefab == null)
                {
                    Logger.Error("Could not load ability prefab! Prefab name: " + "Abilities/" + PrefabName + ", Ability Label: " + Profile.GameItemId);
                    return;
                }

            }
            // Created at the origin, then parented and zeroed locally so it sits exactly on
            // ParentTransform.
            this._spawnedGameObject = Instantiate(this._loadedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            this._spawnedGameObject.transform.parent = ParentTransform;
            this._spawnedGameObject.transform.localPosition = Vector3.zero;
            this._spawnedGameObject.transform.localRotation = Quaternion.identity;

            AbilityPrefabComponent spawnedObjpectComp = _spawnedGameObject.GetComponent<AbilityPrefabComponent>();
            if (spawnedObjpectComp != null)
            {
                spawnedObjpectComp.Populate(this._player, this.Profile);
            }

            // A TimeToLive of zero or less adds no timer, leaving removal to the death handler or
            // other code.
            if (this.TimeToLive > 0)
            {
                DestroyAfterSeconds comp = this._spawnedGameObject.AddComponent<DestroyAfterSeconds>();
                comp.TimeToLive = this.TimeToLive;
            }
        }
    }
}
