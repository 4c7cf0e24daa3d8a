using UnityEngine;

public partial class NetworkPlayerComponent
{
	// The last position and rotation received from the owning client.
	private Vector3 _correctPosition;
	private Quaternion _correctRotation;
}
