/*
 * Registers this object with IdManager under its name on Awake.
 */
using UnityEngine;

public class SceneIdObject : MonoBehaviour 
{
    private void Awake()
    {
        IdManager.Instance.AddSceneObject( name, gameObject );
    }
}
