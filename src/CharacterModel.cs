/*
 * Sets up and drives a character's visual model. Awake fills missing component references, creates
 * a hidden reload effect under the angle transform and collects the child ArmorComponents.
 * Populate then parents the model under a Player and takes its equipment controller, which the
 * weapon fade and reload methods read. Weapon fade-out and fade-in toggle the reload effect and
 * play sounds, and a fade-in blocks unforced fade-outs for half a second. Armor is enabled through
 * every armor component and combined once into one mesh, which OnDestroy releases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterModel : MonoBehaviour
{
    private const string TEAM_COLOR_SHADER_PROPERTY = "_TeamColor";

    [SerializeField]
    private GameObject _reloadPrefab;

    [SerializeField]
    private float _characterDisplayScale = 1.0f;

    [SerializeField]
    private AnimationComponent _animationComponent;

    [SerializeField]
    private AudioComponent _audioComponent;

    [SerializeField]
    private Transform _handTransform;

    [SerializeField]
    private Transform _angleTransform;

    [SerializeField]
    private SkinnedMeshRenderer _characterSkinRenderer;

    [SerializeField]
    private GameObject _backpackMesh;

    [SerializeField]
    private SkinnedMeshCombiner _combiner;

    /// <summary>
    /// When true, a white team color keeps the material's own team color (see SetTeamColor).
    /// </summary>
    [SerializeField]
    private bool _keepDefaultColorIfWhite = true;

    private List<ArmorComponent> _armorSets;
    private Player _playerComponent;
    private EquipmentController _equipmentController;
    private GameObject _reloadGameObject;
    private GameObject _modelGameObject;

    /// <summary>
    /// Makes SetupArmor combine meshes only once per model, and tells OnDestroy that combined
    /// assets exist.
    /// </summary>
    private bool _hasCombinedMeshes;
    /// <summary>
    /// True for a short time after a fade-in. Unforced fade-outs are skipped during that time.
    /// </summary>
    private bool _fadeOutDisabled;
    private SkinnedMeshRenderer _armorRenderer;

    public Transform HandTransform
    {
        get
        {
            return _handTransform;
        }
    }

    public Transform AngleTransform
    {
        get
        {
            return _angleTransform;
        }
    }

    public AnimationComponent CharacterAnimationComponent
    {
        get
        {
            return _animationComponent;
        }
    }

    public AudioComponent CharacterAudioComponent
    {
        get
        {
            return _audioComponent;
        }
    }

    public GameObject ModelGameObject
    {
        get { return _modelGameObject; }
    }

    /// <summary>
    /// Renderer.material returns this renderer's own material instance rather than the shared
    /// asset.
    /// </summary>
    public Material CurrentCharacterSkinMaterial
    {
        get
        {
            return _characterSkinRenderer.material;
        }
    }

    public bool IsVisible { get; private set; }

    void Awake()
    {
        IsVisible = true;
        // Inspector references take priority. Only empty ones fall back to components found on
        // this object or its children.
        _audioComponent = _audioComponent != null ? _audioComponent : GetComponent<AudioComponent>();
        _animationComponent = _animationComponent != null ? _animationComponent : GetComponent<AnimationComponent>();
        _modelGameObject = gameObject;

        _characterSkinRenderer = _characterSkinRenderer != null ? _characterSkinRenderer : GetComponentInChildren<SkinnedMeshRenderer>();


        if (_reloadPrefab != null)
        {
            _reloadGameObject = GameObject.Instantiate(_reloadPrefab) as GameObject;
            _reloadGameObject.transform.parent = _angleTransform;
            _reloadGameObject.transform.localPosition = Vector3.zero;
            _reloadGameObject.transform.localRotation = Quaternion.identity;
            _reloadGameObject.SetActive(false);
        }

        // Collected once here, so armor components added to the hierarchy later are not seen by
        // the armor methods.
        _armorSets = new List<ArmorComponent>(gameObject.GetComponentsInChildren<ArmorComponent>());
    }

    public void SetScaleToCharacterDisplayScale()
    {
        // Multiplies the current scale, so repeated calls compound. With a display scale of 1.5, a
        // scale of 1 becomes 1.5 and then 2.25.
        transform.localScale = transform.localScale * _characterDisplayScale;
    }

    /// <summary>
    /// A null player leaves the model unparented and the player fields unchanged.
    /// </summary>
    public void Populate(Player player)
    {
        if (player != null)
        {
            _playerComponent = player;
            transform.parent = _playerComponent.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            _equipmentController = _playerComponent.EquipmentControllerComponent;
        }
    }

    public void SetTeamColor(Color color)
    {
        if (_characterSkinRenderer != null && _characterSkinRenderer.material != null &&
            _characterSkinRenderer.material.HasProperty(TEAM_COLOR_SHADER_PROPERTY))
        {
            // Channels summing to 3 or more mean white (1, 1, 1). The material's existing team
            // color is then kept with the requested alpha, so (1, 1, 1, 0.5) keeps the default
            // color at half alpha.
            if (_keepDefaultColorIfWhite && color.r + color.g + color.b >= 3f)
            {
                var defaultColor = _characterSkinRenderer.material.GetColor(TEAM_COLOR_SHADER_PROPERTY);
                defaultColor.a = color.a;
                color = defaultColor;
            }

            _characterSkinRenderer.material.SetColor(TEAM_COLOR_SHADER_PROPERTY, color);
        }
    }

    public void SetupArmor(ArmorLoadout armorSelection)
    {
        var allMeshes = new List<SkinnedMeshRenderer>();

        // Each armor profile is offered to every armor component, which adds its meshes to
        // allMeshes for the combiner.
        foreach (var armorProfile in armorSelection.AllArmor)
        {
            foreach (var armorComponent in _armorSets)
            {
                armorComponent.EnableArmor(armorProfile, _playerComponent, allMeshes);
            }
        }

        // Combining happens only once. Later SetupArmor calls still enable armor but do not
        // re-bake the meshes.
        if (_combiner != null && !_hasCombinedMeshes )
        {
            _hasCombinedMeshes = true;
            _armorRenderer = _combiner.CombineMeshes(allMeshes.ToArray()); //Bake in meshes
        }
    }

    public void EnableArmor(ArmorProfile profile)
    {
        foreach (var armorSet in _armorSets)
        {
            armorSet.ShowArmor(profile);
        }
    }

    public void RemoveArmor(Enums.ArmorSlots slot)
    {
        foreach (var armorSet in _armorSets)
        {
            armorSet.DisableArmor(slot);
        }
    }

    public void MakeVisible(bool state)
    {
        IsVisible = state;

        // Includes inactive children, so renderers on objects activated later already match the
        // state.
        var allRenderers = _modelGameObject.GetComponentsInChildren<Renderer>(true);
        foreach (var renderer in allRenderers)
        {
            renderer.enabled = state;
        }
    }

    public void OnDamageHandler(Health health, float damage, bool criticalHit)
    {
        PlaySound(Enums.AudioEventType.Damage);
    }

    public void FadeInWeapon()
    {
        // Forces the weapon on only while the model is visible.
        FadeInWeaponWithOption(true, IsVisible);
    }

    public void FadeInWeaponWithOption(bool useIntegrationEffect, bool forceEnable = false)
    {
        if (_equipmentController != null && _equipmentController.CurrentWeapon != null)
        {
            _equipmentController.CurrentWeapon.FadeInWeapon(useIntegrationEffect, forceEnable);
        }

        SetReloadActive(false);
        PlaySound(Enums.AudioEventType.ReloadFinished);
        // For 0.5 seconds after this, FadeOutWeaponWithOption returns early unless forced. Each
        // call starts its own timer, and the first timer to finish clears the flag even if a later
        // call started another.
        DisableFadeOutForDuration(0.5f);
    }

    private void DisableFadeOutForDuration(float duration)
    {
        _fadeOutDisabled = true;
        StartCoroutine(DisableFadeOutForDurationCoroutine(duration));
    }

    private IEnumerator DisableFadeOutForDurationCoroutine(float duration)
    {
        yield return new WaitForSeconds(duration);
        _fadeOutDisabled = false;
    }

    public void FadeOutWeapon()
    {
        FadeOutWeaponWithOption(true, false);
    }

    public void FadeOutWeaponWithOption(bool useDisintegrateEffect, bool forceFadeOut)
    {
        // Forced fade-outs ignore the window set by DisableFadeOutForDuration.
        if (_fadeOutDisabled && !forceFadeOut)
        {
            return;
        }

        if (_equipmentController != null && _equipmentController.CurrentWeapon != null)
        {
            _equipmentController.CurrentWeapon.FadeOutWeapon(useDisintegrateEffect);
        }

        SetReloadActive(true);
        PlaySound(Enums.AudioEventType.ReloadVoice);
        PlaySound(Enums.AudioEventType.Reload);
    }

    public void HandleLoopingReload(AnimationClip clip)
    {
        StartCoroutine(HandleLoopingReloadRoutine(clip));
    }

    private IEnumerator HandleLoopingReloadRoutine(AnimationClip clip)
    {
        // Plays the loop sound four times per clip length while the clip plays, so a 2 second clip
        // sounds every 0.5 seconds. The check runs before each wait, so the loop stops at most one
        // interval after the clip ends.
        while (_animationComponent.IsPlayingClip(clip))
        {
            PlaySound(Enums.AudioEventType.ReloadLoop);
            yield return new WaitForSeconds(clip.length / 4f);
        }
    }

    public AudioClip PlaySound(Enums.AudioEventType audioEvent)
    {
        // Returns null when there is no audio component.
        return _audioComponent != null ? _audioComponent.PlaySound(audioEvent, -1) : null;
    }

    public void SetSkin(Material skin, Color teamColor)
    {
        if (_characterSkinRenderer != null)
        {
            // Renderer.materials returns a copy of the array, so the new skin takes effect only
            // when it is assigned back. Every slot gets the same skin.
            var materials = _characterSkinRenderer.materials;
            for (var i = 0; i < materials.Length; ++i)
            {
               materials[i] = skin;
            }

            _characterSkinRenderer.materials = materials;

            // Reapplies the team color to the newly assigned material.
            SetTeamColor(teamColor);
        }
    }

    public void SetBackpackActive(bool setActive)
    {
        _backpackMesh.TrySetActive(setActive);
    }

    /// <summary>
    /// Shows the effect only when requested and the player is alive. It reads the player set by
    /// Populate.
    /// </summary>
    public void SetReloadActive(bool active)
    {
        // At the beginning of the round we'll be reloading even though we don't want the reload graphic to show
        //    so exclude it here
        _reloadGameObject.TrySetActive(active && _playerComponent.IsAlive);
    }

    void OnDestroy()
    {
        // Releases the combined armor renderer's texture, material and mesh, and does so only when
        // this model did the combining.
        if (_armorRenderer != null && _hasCombinedMeshes)
        {
             Destroy(_armorRenderer.material.mainTexture);
             Destroy(_armorRenderer.material);
             Destroy(_armorRenderer.sharedMesh);
        }
    }
}
