using System.Text;

/// <summary>
/// Changes the users display name.
/// </summary>
public class ChangeDisplayNameCommand : UnityCommand
{
	/// <summary>
	/// changeDisplayName < name >
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length > 0)
		{
			string name = options[0];
			
			// The console splits input on spaces, so a multi-word name arrives as several options
			// and is rejoined with single spaces.
			if(options.Length > 1)
			{
				//Need to combine the pieces
				
				StringBuilder sb = new StringBuilder(options[0]);
				for(int i = 1; i < options.Length; ++i)
				{
					sb.Append(" ");
					sb.Append(options[i]);
				}
				
				name = sb.ToString();
			}
            // The name is set on both the user record and the Photon player so local and networked
            // views match.
            UserManager.CurrentUser.GamerTag = name;
            PhotonNetwork.player.name = name;
			
			return "Changed display name to: " + name;
		}
		
		return OptionsLengthError(options, 1);
	}
}
