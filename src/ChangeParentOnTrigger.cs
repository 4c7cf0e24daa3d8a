/*
 * Makes players ride along with this object: when a collider carrying a Player component enters
 * the assigned TriggerHandler's volume, its object is parented to this transform and its
 * CharacterMotor's moving-platform handling is switched off. On exit the object is unparented, the
 * handling is switched back on, and its rotation is reduced to a turn about the vertical axis.
 */
using UnityEngine;

public class ChangeParentOnTrigger : MonoBehaviour
{
    [SerializeField]
    private PhotonView _photonView;

    [SerializeField]
    private TriggerHandler _triggerHandler;

    private Transform _parent;

    #region MonoBehaviours

    private void Awake()
    {
        _parent = transform;

        _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

        // Subscribing here needs _triggerHandler assigned in the Inspector, because unlike the
        // PhotonView it is not looked up on this object.
        _triggerHandler.TriggerEnter += OnTriggerEnter;
        _triggerHandler.TriggerExit += OnTriggerExit;
    }

    #endregion

    #region Event Handlers

    private void OnTriggerExit(Collider other)
    {
        if (IsValidChild(other.gameObject))
        {
            // The world rotation is read before unparenting. Zeroing x and z leaves only the y and
            // w parts, a turn about the vertical axis, and that is written back afterwards so the
            // player ends upright.
            Quaternion previousRotation = other.gameObject.transform.rotation;
            previousRotation.x = 0f;
            previousRotation.z = 0f;
            RemoveChild(other.gameObject);
            SetMovingPlatformActive(other.gameObject, true);
            other.gameObject.transform.rotation = previousRotation;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (IsValidChild(other.gameObject))
        {
            AddChild(other.gameObject);
            SetMovingPlatformActive(other.gameObject, false);
        }
    }

    #endregion

    #region Helper Methods

    private void AddChild(GameObject child)
    {
        child.transform.parent = _parent;
    }

    private void RemoveChild(GameObject child)
    {
        child.transform.parent = null;
    }

    private void SetMovingPlatformActive(GameObject child, bool active)
    {
        var characterMotor = child.GetComponent<CharacterMotor>();
        if (characterMotor != null)
        {
            characterMotor.movingPlatform.enabled = active;
        }
    }

    private bool IsValidChild(GameObject child)
    {
        if (child == null)
        {
            return false;
        }

        if (child.GetComponent<Player>() == null)
        {
            return false;
        }

        return true;
    }

    #endregion
}
