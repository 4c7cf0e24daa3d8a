/*
 * Holds which layers a projectile may pass through and how many pierces it has left. CanPierce
 * requires both a matching layer bit and a remaining pierce count.
 */
using UnityEngine;

public class Pierceable : MonoBehaviour
{
	#region serialized fields

	[SerializeField]
	private LayerMask _pierceable;

	[SerializeField]
	private int _pierceAmount = -1; // -1 for infinite, 0 for none

	#endregion serialized fields

	#region public properties

	public LayerMask PierceableLayers
	{
		get
		{
			return _pierceable;
		}
		set
		{
			_pierceable = value;
		}
	}

	public int PierceAmount
	{
		get
		{
			return _pierceAmount;
		}
		set
		{
			_pierceAmount = value;
		}
	}

	#endregion public properties

	#region public methods

	public bool CanPierce(int layer)
	{
		if (((1 << layer) & _pierceable.value) > 0 && HasPierceAmount())
		{
			return true;
		}
		return false;
	}
	#endregion public methods

	#region private methods

	private bool HasPierceAmount()
	{
		// -1 counts as unlimited and 0 as none; this class never decrements the count itself.
		if (_pierceAmount == -1 || _pierceAmount > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	#endregion private methods
}
