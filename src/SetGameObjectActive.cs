/*
 * Enables or disables one serialized target object through two parameterless public methods.
 */
using UnityEngine;

public class SetGameObjectActive : MonoBehaviour 
{
    [SerializeField]
    private GameObject _gameObject;

	public void EnableGameObject()
    {
        _gameObject.TrySetActive( true );
    }

    public void DisableGameObject()
    {
        _gameObject.TrySetActive( false );
    }
}
