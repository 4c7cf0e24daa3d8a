/*
 * Exposes a read-only mount type that is set in the Inspector.
 */
using UnityEngine;

public class MountPointComponent : MonoBehaviour 
{
    [SerializeField]
    private Enums.MountType _mountPoint;

    public Enums.MountType MountPoint
    {
        get
        {
            return _mountPoint;
        }
    }
}
