/*
 * Holds inspector-assigned object, collider, rigidbody, bounds and rotation fields, with no
 * behavior.
 */
using UnityEngine;

public class TestScript : MonoBehaviour
{
    public GameObject ref1;
    public GameObject ref2;
    public GameObject ref3;
    public Collider col1;
    public Rigidbody rigid;
    public Bounds bounds;
    public Quaternion quat;
}
