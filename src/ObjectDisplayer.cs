/*
 * Base for menu displayers that hold one object under an anchor transform and let the player spin
 * it by dragging. Each instance joins a static list in Awake and leaves it in OnDestroy, so
 * HideAll and ShowAll can toggle every live displayer. SetupDisplayGameObject replaces the current
 * object and puts its renderers on the displayer's layer. Each Update spins the anchor by
 * _currentRotationSpeed, eases that speed toward zero and adds pointer drag input; static helpers
 * spawn character models from profiles and center an object on its mesh bounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectDisplayer : MonoBehaviour
{
    private const float PIXEL_TO_SCREEN_RATIO = 100.0f; //converts pixels to screen units

    /// <summary>
    /// One list shared by all displayers of every subclass, created by the first Awake.
    /// </summary>
    private static List<ObjectDisplayer> _objectDisplayers;

    [SerializeField]
    private Transform _objectAnchorTransform;
    [SerializeField]
    private Camera _camera;
    /// <summary>
    /// Degrees added to the anchor's local Y rotation each frame, not scaled by frame time.
    /// </summary>
    [SerializeField]
    private float _currentRotationSpeed;
    [SerializeField]
    private Transform _rotationCollider;
    /// <summary>
    /// Layer given to the display object's renderers, and the name whose shifted bit the touch
    /// raycast passes.
    /// </summary>
    [SerializeField]
    private string _layerName = "Player";

    [SerializeField]
    private bool _touchRotation = true;
    [SerializeField]
    private float _touchRotationSensitivity = 8.0f;
    [SerializeField]
    private bool _slowDownRotation = true;
    /// <summary>
    /// Fraction of the spin speed removed per second while slowing down.
    /// </summary>
    [SerializeField]
    private float _slowDownRotationSensitivity = 1.0f;

    /// <summary>
    /// Pointer position from the previous drag frame; Vector3.zero means no drag is in progress.
    /// </summary>
    private Vector3 _mousePosition;
    private GameObject _currentDisplayObject;

    #region INITIALIZATION
    private void Awake()
    {
        _objectDisplayers = _objectDisplayers ?? new List<ObjectDisplayer>();
        _objectDisplayers.Add(this);
    }

    private void OnDestroy()
    {
        if (_objectDisplayers != null && _objectDisplayers.Contains(this))
        {
            _objectDisplayers.Remove(this);
        }
    }
    #endregion

    /// <summary>
    /// Averages the min and max corners of the mesh bounds of all MeshFilter children, or of
    /// SkinnedMeshRenderer shared meshes when there are none, and moves the object by minus their
    /// midpoint. Example: bounds (0,0,0)-(2,2,2) and (2,0,0)-(4,2,2) average to (1,0,0)-(3,2,2),
    /// midpoint (2,1,1), so the local position becomes (-2,-1,-1). Bounds are in each mesh's own
    /// space; an object with no meshes goes to the origin.
    /// </summary>
    public static void CenterGameObject(GameObject itemObject)
    {
        if (itemObject != null)
        {
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;

            MeshFilter[] meshFilterList = itemObject.GetComponentsInChildren<MeshFilter>();

            if (meshFilterList.Length > 0)
            {
                foreach (MeshFilter child in meshFilterList)
                {
                    Bounds childBounds = child.mesh.bounds;

                    min += childBounds.min;
                    max += childBounds.max;
                }

                min /= (float)meshFilterList.Length;
                max /= (float)meshFilterList.Length;
            }
            else
            {
                SkinnedMeshRenderer[] skinnedMeshRendererList = itemObject.GetComponentsInChildren<SkinnedMeshRenderer>();

                if (skinnedMeshRendererList.Length > 0)
                {
                    foreach (SkinnedMeshRenderer child in skinnedMeshRendererList)
                    {
                        Bounds childBounds = child.sharedMesh.bounds;

                        min += childBounds.min;
                        max += childBounds.max;
                    }

                    min /= (float)skinnedMeshRendererList.Length;
                    max /= (float)skinnedMeshRendererList.Length;
                }
            }
            
            itemObject.transform.localPosition = (min + max) * -0.5f;
        }
    }

    #region SPAWNING CHARACTER


    /// <summary>
    /// Spawns the skin owner's model and applies the skin material with the owner's neutral color,
    /// ignoring any _TeamColor; returns null when nothing spawns or the model has no
    /// CharacterModel.
    /// </summary>
    public static GameObject SpawnSkinGameObject(SkinProfile skinProfile)
    {
        GameObject gameObject = SpawnCharacterGameObject(skinProfile);

        if (gameObject == null)
        {
            return null;
        }

        CharacterModel model = gameObject.GetComponent<CharacterModel>();

        if (model != null)
        {
            string skinPath = "Characters/Skins/" + skinProfile.ChampionOwner + "/" + skinProfile.SkinPrefabName;
            Material mat = ObmeLorResources.Instance.Load(skinPath) as Material;

            model.SetSkin(mat, ColorUtils.GetCharacterNeutralColor(skinProfile.ChampionOwner));
            return gameObject;
        }

        return null;
    }

    public static GameObject SpawnCharacterGameObject(ChampionProfile playerProfile)
    {
		return playerProfile != null ? SpawnCharacterGameObject(playerProfile.PrefabName) : null;
    }

    public static GameObject SpawnCharacterGameObject(SkinProfile skinProfile)
    {
		// The owner value's ToString is used as the prefab name under "Characters/".
		return skinProfile != null ? SpawnCharacterGameObject(skinProfile.ChampionOwner.ToString()) : null;
    }
	
    /// <summary>
    /// Loads the "Characters/" player prefab and instantiates its Player.ModelPrefab; a failed load
    /// or missing Player gives null.
    /// </summary>
    public static GameObject SpawnCharacterGameObject(string prefabName)
	{
        GameObject resGo = ObmeLorResources.Instance.Load("Characters/" + prefabName) as GameObject;
		
		if (resGo != null)
		{
	        Player playerComponent = resGo.GetComponent<Player>();

		    if (playerComponent != null)
		    {
		        return Instantiate(playerComponent.ModelPrefab) as GameObject;
		    }
		}
		
		return null;
	}



    #endregion
    #region DISPLAYING
    public virtual void Hide()
    {
        // Acts only when the active state actually changes; Show below follows the same rule.
        if (gameObject.activeSelf)
        {
            gameObject.TrySetActive(false, true);
        }
    }

    public virtual void Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.TrySetActive(true, true);
        }
    }

    public void ClearCurrentDisplayObject()
    {
        if (_currentDisplayObject != null)
        {
            GameObject.Destroy(_currentDisplayObject);
        }
    }

    #endregion //DISPLAYING

    #region CAMERA and DISPLAY

    public void SetFOV(int newFoV)
    {
        if (_camera != null)
        {
            _camera.fieldOfView = newFoV;
        }
    }

    public void SetDisplayObjectPosition(Vector3 objectPosition, Vector3 rotationColliderPosition)
    {
        // Both serialized transforms must be assigned.
        _objectAnchorTransform.localPosition = objectPosition;
        _rotationCollider.localPosition = rotationColliderPosition;
    }

    /// <summary>
    /// Spin is applied first, then decay, then new drag input, so input from this frame takes
    /// effect next frame.
    /// </summary>
    protected virtual void Update()
    {
        if (_currentRotationSpeed != 0)
        {
            _objectAnchorTransform.Rotate(new Vector3(0.0f, _currentRotationSpeed, 0.0f));
        }

        if (_slowDownRotation)
        {
            SlowDownRotation();
        }

        if (_touchRotation)
        {
            TouchRotateInput();
        }
    }

    private void SlowDownRotation()
    {
        if (_currentRotationSpeed != 0)
        {
            // Moves the speed toward zero in proportion to frame time. Example: speed 10,
            // deltaTime 0.02, sensitivity 1 gives 10 - 10 * 0.02 = 9.8; once its magnitude drops
            // below 0.1 it snaps to zero.
            _currentRotationSpeed += (0 - _currentRotationSpeed) * Time.deltaTime * _slowDownRotationSensitivity;

            if (Mathf.Abs(_currentRotationSpeed) < 0.1f)
            {
                _currentRotationSpeed = 0;
            }
        }
    }

    protected void TouchRotateInput()
    {
        // Releasing button 0 resets the stored position so the next drag starts fresh; while the
        // button is held and the raycast misses, the stored position is kept.
        if (_camera != null && Input.GetMouseButton(0))
        {
            Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, (1 << LayerMask.NameToLayer(_layerName))))
            {
                // The first hit frame stores the position, so the delta starts at zero.
                if (_mousePosition == Vector3.zero)
                {
                    _mousePosition = Input.mousePosition;
                }

                // Horizontal drag in pixels is scaled to speed. Example: the pointer moves 50
                // pixels left, (x_prev - x_now) = 50, and 50 / 100 * 8 adds 4 degrees per frame.
                _currentRotationSpeed += ((_mousePosition.x - Input.mousePosition.x) / PIXEL_TO_SCREEN_RATIO) * _touchRotationSensitivity;
                _mousePosition = Input.mousePosition;
            }
        }
        else
        {
            _mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Includes inactive children, so renderers switched on later already have the right layer.
    /// </summary>
    public void SetupRenderers(GameObject displayGameObject)
    {
        // setup the renderes
        foreach (var r in displayGameObject.GetComponentsInChildren<Renderer>(true))
        {
            r.gameObject.layer = LayerMask.NameToLayer(_layerName);
            r.useLightProbes = false;
        }

        displayGameObject.layer = LayerMask.NameToLayer(_layerName);
    }

    /// <summary>
    /// The previous display object is destroyed even when the new one is null or the anchor is
    /// missing. The local scale is saved and restored because changing the parent keeps the world
    /// scale and would otherwise alter the local scale.
    /// </summary>
    public void SetupDisplayGameObject(GameObject displayGameObject, Vector3 offset)
    {
        this.ClearCurrentDisplayObject();

        if (displayGameObject != null && _objectAnchorTransform != null)
        {
            this.SetupRenderers(displayGameObject);

            Vector3 scale = displayGameObject.transform.localScale;

            _currentDisplayObject = displayGameObject;
            _currentDisplayObject.transform.parent = _objectAnchorTransform;
            _currentDisplayObject.transform.localRotation = Quaternion.identity;
            _currentDisplayObject.transform.localPosition = offset;
            _currentDisplayObject.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Deactivates the GameObject holding each particle system found among the active children.
    /// </summary>
    public void DisableParticles(GameObject go)
    {
        var particleComponents = go.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem system in particleComponents)
        {
            system.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops spinning, turns off drag and slowdown, and resets the anchor's world rotation.
    /// </summary>
    public void DisableRotation()
    {
        _currentRotationSpeed = 0;
        _touchRotation = false;
        _slowDownRotation = false;
        _objectAnchorTransform.rotation = Quaternion.identity;
    }
#endregion

    /// <summary>
    /// Null entries, such as destroyed displayers, are skipped here and in ShowAll.
    /// </summary>
    public static void HideAll()
    {
        if (_objectDisplayers != null)
        {
            foreach (ObjectDisplayer od in _objectDisplayers)
            {
                if (od != null)
                {
                    od.Hide();
                }
            }
        }
    }

    public static void ShowAll()
    {
        if (_objectDisplayers != null)
        {
            foreach (ObjectDisplayer od in _objectDisplayers)
            {
                if (od != null)
                {
                    od.Show();
                }
            }
        }
    }
}
