using System;
using System.Collections.Generic;

namespace ObmeLor.Common
{
	/// <summary>
	/// Represents a set of Armor profiles, one for each slot.
	/// </summary>
	public class ArmorLoadout
	{
		private Dictionary<global::Enums.ArmorSlots, ArmorProfile> _profilesBySlot;

		/// <summary>
		/// Creates an ArmorLoadout with default ArmorProfiles for each slot.
		/// </summary>
		public ArmorLoadout()
		{
			_profilesBySlot = new Dictionary<global::Enums.ArmorSlots, ArmorProfile>();
			// One default profile per enum value, so every slot is always present.
			foreach (global::Enums.ArmorSlots slot in Enum.GetValues(typeof(global::Enums.ArmorSlots)))
			{
				_profilesBySlot.Add(slot, new ArmorProfile(slot));
			}
		}

		/// <summary>
		/// Creates an ArmorLoadout based on a source ArmorLoadout.
		/// </summary>
        public ArmorLoadout(ArmorLoadout source)
        {
            // Copies the slot map but shares the profile objects, so changing a profile affects
            // both loadouts.
            _profilesBySlot = new Dictionary<global::Enums.ArmorSlots, ArmorProfile>(source._profilesBySlot);
        }

		/// <summary>
		/// Gets or sets the Head ArmorProfile for this ArmorLoadout.
		/// </summary>
		public ArmorProfile Head
		{
			get { return _profilesBySlot[global::Enums.ArmorSlots.Head]; }
			set { _profilesBySlot[global::Enums.ArmorSlots.Head] = value; }
		}

		/// <summary>
		/// Gets or sets the Body ArmorProfile for this ArmorLoadout.
		/// </summary>
		public ArmorProfile Body
		{
			get { return _profilesBySlot[global::Enums.ArmorSlots.Body]; }
			set { _profilesBySlot[global::Enums.ArmorSlots.Body] = value; }
		}

		/// <summary>
		/// Gets or sets the Arms ArmorProfile for this ArmorLoadout.
		/// </summary>
		public ArmorProfile Arms
		{
			get { return _profilesBySlot[global::Enums.ArmorSlots.Arms]; }
			set { _profilesBySlot[global::Enums.ArmorSlots.Arms] = value; }
		}

		/// <summary>
		/// Gets or sets the Legs ArmorProfile for this ArmorLoadout.
		/// </summary>
		public ArmorProfile Legs
		{
			get { return _profilesBySlot[global::Enums.ArmorSlots.Legs]; }
			set { _profilesBySlot[global::Enums.ArmorSlots.Legs] = value; }
		}

		/// <summary>
		/// Returns a list of all ArmorProfiles in this ArmorLoadout.
		/// </summary>
		public List<ArmorProfile> AllArmor
		{
			get { return new List<ArmorProfile>(_profilesBySlot.Values); }
		}

		/// <summary>
		/// Gets the ArmorProfile at the given slot in this ArmorLoadout.
		/// </summary>
		public ArmorProfile GetArmorAtSlot(global::Enums.ArmorSlots slot)
		{
			if (_profilesBySlot.ContainsKey(slot))
			{
				return _profilesBySlot[slot];
			}
			else
			{
				throw new ArgumentException("Armor slot " + slot.ToString() + " not present in dictionary");
			}
		}

		/// <summary>
		/// Sets an ArmorProfile to its appropriate slot in this ArmorLoadout.
		/// </summary>
		public void SetArmor(ArmorProfile armor)
		{
			if (_profilesBySlot.ContainsKey(armor.Slot))
			{
				_profilesBySlot[armor.Slot] = armor;
			}
			else
			{
				// Unreachable after the default constructor, since every slot is filled; the
				// message prints the armor rather than its slot.
				throw new ArgumentException("Armor slot " + armor.ToString() + " not present in dictionary");
			}
		}
	}
}
