/*
 * A teleporter that moves a Player entering its trigger to a destination transform, with optional
 * particles and sound, unless it is marked one-way. It saves the one-way flag and the
 * destination's name and world position after the base fields. Loading rebuilds the destination as
 * a new scene object from those keys. SetColor tints the shared marker material by the one-way
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class Teleporter : LevelPartObject<Teleporter>
{
	#region Fields
    [SerializeField]
    private Transform _destination;

    [SerializeField]
    private List<ParticleSystem> _destinationParticles;

    [SerializeField]
    private AudioComponent _audioComponent;

    [SerializeField]
    private bool _isOneWayDestination = false;
	#endregion

	#region Properties

    public bool IsOneWayDestination
    {
        get { return _isOneWayDestination; }
        set { _isOneWayDestination = value; }
    }

    public Transform Destination
    {
        get { return _destination; }
        set { _destination = value; }
    }

    /// <summary>
    /// One-way teleporters turn purple and the others green. The shared material is changed, so
    /// every renderer using it changes too.
    /// </summary>
    public void SetColor()
    {
        if (_isOneWayDestination)
        {
            gameObject.GetComponent<Renderer>().sharedMaterial.color = new Color(0.4f, 0.2f, 0.6f, 1.0f); // purple
            
        }
        else
        {
            gameObject.GetComponent<Renderer>().sharedMaterial.color = Color.green;
        }
    }

	#endregion

	#region MonoBehaviour
    private void OnTriggerEnter(Collider other)
    {
        // Only objects carrying a Player component are moved; any other collider entering the
        // trigger is ignored.
        Player player = other.gameObject.GetComponent<Player>();
        if (player != null)
        {
            Teleport(player);
        }
    }
    #endregion

    #region Methods
    private void Teleport(Player entity)
    {
        // A one-way teleporter never moves anyone, and nothing happens until a destination is set.
        if (_isOneWayDestination == false && _destination != null)
        {
            // The list and each of its entries may be null; null entries are skipped while the
            // rest still play.
            if(_destinationParticles != null)
            {
                foreach (ParticleSystem particles in _destinationParticles)
                {
                    if (particles != null)
                    {
                        particles.Play();
                    }
                }
            }
            if(_audioComponent != null)
            {
                _audioComponent.PlaySound(Enums.AudioEventType.Activate);
            }

            // Position and rotation are both copied, so the player leaves facing the destination's
            // direction.
            entity.transform.position = _destination.position;
            entity.transform.rotation = _destination.rotation;
        }
    }

    public override void Serialize(JsonWriter writer)
    {
        // _destination must be set before saving, because its name and position are read without a
        // null check.
        base.Serialize(writer);

        writer.WritePropertyName(IS_ONE_WAY_PROPERTY);
        writer.Write(_isOneWayDestination);

        writer.WritePropertyName(DESTINY_NAME_PROPERTY);
        // The destination is stored by name and world position, not as a reference, so loading
        // builds a new object for it.
        writer.Write(_destination.name);

        writer.WritePropertyName(DESTINY_X_PROPERTY);
        writer.Write(_destination.position.x);

        writer.WritePropertyName(DESTINY_Y_PROPERTY);
        writer.Write(_destination.position.y);

        writer.WritePropertyName(DESTINY_Z_PROPERTY);
        writer.Write(_destination.position.z);
    }

    public override void Populate(JsonReader reader, string property)
    {
        base.Populate(reader, property);

        switch (property)
        {
            // isOneWay has to come before the destiny keys, because it creates the object they
            // fill in. A later isOneWay would start a new destination at the origin.
            case IS_ONE_WAY_PROPERTY:
                reader.Read();
                bool? value = Parsers.ParseBoolean(reader.Value);
                CheckNullJson(IS_ONE_WAY_PROPERTY, value);
                _isOneWayDestination = (bool)value;
                // The destination is a new transform at the world origin, not a child (the manager
                // rescales the teleporter), so the values below give its absolute position.
                _destination = new GameObject("Destination").transform;
                break;

            case DESTINY_NAME_PROPERTY:
                reader.Read();
                // TeleporterManager links the destination to the teleporter with this name.
                _destination.name = (string)reader.Value;
                break;

            case DESTINY_X_PROPERTY:
                reader.Read();
                // With the destination starting at the origin, a saved x of 3, y of 1 and z of -2
                // add up to the position (3, 1, -2).
                float? x = Parsers.ParseFloat(reader.Value);
                CheckNullJson(DESTINY_X_PROPERTY, x);
                // Added to the origin, so the saved absolute value is the destination's x.
                _destination.position += Vector3.right * (float)x;
                break;

            case DESTINY_Y_PROPERTY:
                reader.Read();
                float? y = Parsers.ParseFloat(reader.Value);
                CheckNullJson(DESTINY_Y_PROPERTY, y);
                _destination.position += Vector3.up * (float)y;
                break;

            case DESTINY_Z_PROPERTY:
                reader.Read();
                float? z = Parsers.ParseFloat(reader.Value);
                CheckNullJson(DESTINY_Z_PROPERTY, z);
                _destination.position += Vector3.forward * (float)z;
                break;
        }
    }
	#endregion

	#region Serialization
    private const string IS_ONE_WAY_PROPERTY = "isOneWay";
    private const string DESTINY_NAME_PROPERTY = "destiny.name";
    private const string DESTINY_X_PROPERTY = "destiny.x";
    private const string DESTINY_Y_PROPERTY = "destiny.y";
    private const string DESTINY_Z_PROPERTY = "destiny.z";
	#endregion
}
