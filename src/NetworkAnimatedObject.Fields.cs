using UnityEngine;

public partial class NetworkAnimatedObject
{
    // The last pose received from the master client; other clients ease toward it in Update.
    private Vector3 _correctPosition = Vector3.zero;
    private Quaternion _correctRotation = Quaternion.identity;
}
