using Enums;
using UnityEngine;

/// <summary>
/// <si>
/// This Entity is used to represent a row in the user table. This class contains
/// all the data corresponding to a game specific user's profile.
/// </si>
/// </summary>
public class UserEntity : BaseEntity {

	public UserEntity() {
		_isSerialRequired = true;	
	}
	
	public string LastLoggedIn { get; set; }

	public string GamerTag { get; set; }

	public string ImageUrl { get; set; }

	/// <summary>
	/// Base data is checked only when asked. The own check needs a non-null, non-empty GamerTag.
	/// </summary>
	public override bool HasPopulated(bool checkBaseData) {
	
		if(checkBaseData && base.HasPopulated(checkBaseData) == false) {
			return false;
		}
		
		// A null GamerTag throws here, so it must be set before this is called.
		return IsPopulated && GamerTag.Length > 0;
	}
}
