/*
 * Registers this hazard with IdManager as a named scene object on Start and adopts the returned
 * unique id as its OwnerId.
 */
using UnityEngine;

public class EnvironmentalDamageDealer : DamageDealer
{
    [SerializeField]
    protected string _name;

    private Identification _identification;
    public Identification EnvironmentalIdentification
    {
        get
        {
            return _identification;
        }
    }

    private void Awake()
    {
        // Runs in Awake, before Start registers the name.
        if (string.IsNullOrEmpty(_name))
        {
            _name = name;
        }

    }

    void Start()
    {
        _identification = IdManager.Instance.AddSceneObject(_name, gameObject);
        OwnerId = _identification.UniqueId;
    }
}
