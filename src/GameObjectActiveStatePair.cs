/*
 * Serialized pair of a GameObject and a bool IsActive, both read through getters only; nothing in
 * this class applies the state to the object.
 */
using UnityEngine;

[System.Serializable]
public class GameObjectActiveStatePair 
{
    [SerializeField] private GameObject _targetGameObject;
    [SerializeField] private bool _isActive;

    public GameObject TargetGameObject
    {
        get { return _targetGameObject; }
    }

    public bool IsActive
    {
        get { return _isActive; }
    }
}
