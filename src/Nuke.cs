/*
 * Drives a dropped nuke. Start pushes it downward and schedules a fallback destroy after a set
 * time, and OnPhotonInstantiate reads the owner id and damage from the instantiation data. On a
 * collision, OnExplode is raised on each client, while only the owning client spawns the networked
 * explosion and removes the nuke.
 */
using System;
using UnityEngine;

public class Nuke : MonoBehaviour
{
    private const string NUKE_EXPLOSION_FILE_NAME = "NukeExplosion";

    [SerializeField]
    private float _downwardForce;

    [SerializeField]
    private float _destroyAfterSeconds;
    private PhotonView _view;
    private int _ownerId;
    private float _damage;
    private Action _onExplode;
    private string _nukeLabel;

    public event Action OnExplode
    {
        add { _onExplode += value; }
        remove { _onExplode -= value; }
    }

    private void Awake()
    {
        _view = GetComponent<PhotonView>();
        _nukeLabel = string.Empty;
    }

    // Use this for initialization
    private void Start()
    {
        // Add downward force
        if (GetComponent<Rigidbody>() != null)
        {
            GetComponent<Rigidbody>().AddForce(-Vector3.up * _downwardForce);
        }
        else
        {
            Logger.Error("Nuke has no rigidbody.");
        }

        // Destroy nuke automatically after the allotted time in case it doesn't hit anything
        DestroyObject(gameObject, _destroyAfterSeconds);
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Stays -1 when fewer than two instantiation values arrive, and damage then keeps its
        // default of 0.
        _ownerId = -1;

        // Set the required variable
        if (_view != null && _view.instantiationData.Length > 1)
        {
            _ownerId = (int)_view.instantiationData[0];
            _damage = (float)_view.instantiationData[1];
        }
    }

    private void OnCollisionEnter()
    {
        // Check for the exploding delegate
        if (_onExplode != null)
        {
            // NukeConsumable subscribes here to remove its target marker and its own component.
            _onExplode();
        }

        // Spawn explosion
        if (_view != null && _view.isMine)
        {
            // The label passed along is the empty string set in Awake, as nothing here changes it.
            GameObjectManager.Instance.CreateObject("KillCoinConsumables/" + NUKE_EXPLOSION_FILE_NAME, transform.position, Quaternion.identity, _damage,_ownerId,_nukeLabel);
            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }
    }
}
