/*
 * Pairs an integer id and a name, plus an optional owning GameObject, for display and lookup.
 */
using System;
using UnityEngine;

public class Identification
{
	/// <summary>
	/// -1 and an empty name mark an unset identification.
	/// </summary>
	public Identification()
	{
		UniqueId = -1;
		Name = String.Empty;
	}

	public Identification(Int32 uniqueId, String name)
	{
		UniqueId = uniqueId;
		Name = name;
	}

	public Identification(Int32 uniqueId, String name, GameObject ownerObject)
	{
		UniqueId = uniqueId;
		Name = name;
		OwnerGameObject = ownerObject;
	}

	public Int32 UniqueId { get; set; }
	public String Name { get; set; }
	public GameObject OwnerGameObject { get; set; }

	public override String ToString()
	{
		return string.Format("[Identification: UniqueId={0}, Name={1}]", UniqueId, Name);
	}
}
