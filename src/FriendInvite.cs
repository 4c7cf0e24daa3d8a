/*
 * Holds an inviter and invited name pair that round-trips through a "inviter,invited" string.
 * Equality and hashing both compare the two names, so two invites with the same pair count as one
 * in hashed collections.
 */
using System;


public class FriendInvite
{
	public FriendInvite(String friendInviteString)
	{
		ParseString(friendInviteString);
	}

	public FriendInvite(String localName, String friendName)
	{
		Inviter = localName ?? String.Empty;
		Invited = friendName ?? String.Empty;
	}

	public String Inviter { get; private set; }
	public String Invited { get; private set; }

	/// <summary>
	/// For example, "a,b,c" gives Inviter "a" and Invited "b" and ignores the rest, while "a" alone
	/// sets both names to empty and returns false.
	/// </summary>
	private Boolean ParseString(String data)
	{
		String[] array = data.Split(',');
		if (array.Length > 1)
		{
			Inviter = array[0];
			Invited = array[1];
			return true;
		}
		Inviter = String.Empty;
		Invited = String.Empty;
		return false;
	}

	/// <summary>
	/// The hash comes from the serialized pair, so invites that Equals treats as equal also hash
	/// the same.
	/// </summary>
	public override Int32 GetHashCode()
	{
		return Serialize().GetHashCode();
	}

	public override Boolean Equals(Object obj)
	{
		FriendInvite friendInvite = obj as FriendInvite;
		if (friendInvite != null && Invited == friendInvite.Invited && Inviter == friendInvite.Inviter)
		{
			return true;
		}
		return false;
	}

	public String Serialize()
	{
		return string.Format("{0},{1}", Inviter, Invited);
	}
}
