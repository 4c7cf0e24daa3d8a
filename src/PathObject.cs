/*
 * A path marker with no JSON fields of its own. It holds the previous point's transform and its
 * path and point indices.
 */
using UnityEngine;
using ObmeLor.Common.JsonParser;
using ObmeLor.Common;

public class PathObject : LevelPartObject<PathObject>
{
	#region Fields
	#endregion

	#region Properties
    public Transform LastPathObject { get; set; }
    public int PathIndex { get; set; }
    public int PointIndex { get; set; }
	#endregion

	#region MonoBehaviour
	#endregion

	#region Methods
	#endregion

	#region Serialization
	#endregion
}
