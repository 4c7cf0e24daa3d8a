/*
 * Tags an object with a surface type and, in Awake, resolves the name of the decal prefab used for
 * hits on it.
 */
using UnityEngine;

public class SurfaceMaterial : MonoBehaviour {

    [SerializeField] private Enums.SurfaceType _surfaceType;
    private string _decalPrefabName = string.Empty;
    private const string GRASS_RESOURCE_DECAL_PREFAB_NAME = "SpreadShotDecal";
    private const string METAL_RESOURCE_DECAL_PREFAB_NAME = "BombSparkDecal";
    private const string DIRT_RESOURCE_DECAL_PREFAB_NAME = "DirtDecal";

    public Enums.SurfaceType Type
    {
        get {
            return _surfaceType;
        }
    }

    void Awake()
    {
        // set the decal prefab name
        switch (_surfaceType)
        {
            case Enums.SurfaceType.Grass:
                _decalPrefabName = GRASS_RESOURCE_DECAL_PREFAB_NAME;
                break;

            case Enums.SurfaceType.Metal:
                _decalPrefabName = METAL_RESOURCE_DECAL_PREFAB_NAME;
                break;

            case Enums.SurfaceType.Dirt:
                _decalPrefabName = DIRT_RESOURCE_DECAL_PREFAB_NAME;
                break;

            // Types without their own case fall back to the dirt decal, the same as Dirt.
            default:
                _decalPrefabName = DIRT_RESOURCE_DECAL_PREFAB_NAME;
            break;
        }
    }

    /// <summary>
    /// Returns an empty string if called before Awake has run.
    /// </summary>
    public string GetDecalPrefabName()
    {
        // return the decal prefab name
        return _decalPrefabName;
    }
}
