/*
 * Keeps a level part's connection point as a scene object whose rotation goes to and from JSON and
 * which can snap onto the closest mesh vertex in the scene. Serialize adds the three Euler angles
 * after whatever the base class writes. Populate is called once per property name: it first passes
 * the name to the base class, then applies at most one rotation component.
 */
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

public class ConnectionPoint : LevelPartObject<ConnectionPoint>
{
	private const string ROTATION_X_PROPERTY = "rotation.x";
	private const string ROTATION_Y_PROPERTY = "rotation.y";
	private const string ROTATION_Z_PROPERTY = "rotation.z";
	
	public override void Serialize(JsonWriter writer)
	{
		base.Serialize(writer);

		writer.WritePropertyName(ROTATION_X_PROPERTY);
		writer.Write(transform.eulerAngles.x);
		writer.WritePropertyName(ROTATION_Y_PROPERTY);
		writer.Write(transform.eulerAngles.y);
		writer.WritePropertyName(ROTATION_Z_PROPERTY);
		writer.Write(transform.eulerAngles.z);
	}

	public override void Populate(JsonReader reader, string property)
	{
		base.Populate(reader, property);
		
		// Starting from the current angles means that setting one component keeps the other two.
		// The whole vector is written back even when the property matched no case.
		Vector3 temp = transform.eulerAngles;
		
		switch(property)
		{
			case ROTATION_X_PROPERTY:
			{
				reader.Read();
				float? rotationX = Parsers.ParseFloat(reader.Value);
				CheckNullJson(ROTATION_X_PROPERTY, rotationX);
				temp[0] = (float)rotationX;
			}
				break;
			case ROTATION_Y_PROPERTY:
			{
				reader.Read();
				float? rotationY = Parsers.ParseFloat(reader.Value);
				CheckNullJson(ROTATION_Y_PROPERTY, rotationY);
				temp[1] = (float)rotationY;
			}
				break;
			case ROTATION_Z_PROPERTY:
			{
				reader.Read();
				float? rotationZ = Parsers.ParseFloat(reader.Value);
				CheckNullJson(ROTATION_Z_PROPERTY, rotationZ);
				temp[2] = (float)rotationZ;
			}
				break;
			default: break;
		}
		
		transform.eulerAngles = temp;
	}
	
	/// <summary>
	/// Moves the point onto the nearest mesh vertex in the scene. Vertices are read in each mesh's
	/// local space, converted to world space and compared against this object's world position.
	/// </summary>
	public void Place()
	{
		MeshFilter[] meshFilters = FindObjectsOfType(typeof(MeshFilter)) as MeshFilter[];
		float closestDistance = Mathf.Infinity;
		Vector3 closestPoint = Vector3.zero;
		foreach(MeshFilter meshFilter in meshFilters)
		{
			// The point's own marker sphere is not a snap target.
			if(meshFilter.gameObject == gameObject)
			{
				continue;
			}
			// sharedMesh is read instead of mesh, so no per-object mesh copy is created. Every
			// vertex of every other mesh is tested, so the cost grows with the total vertex count
			// in the scene.
			foreach(Vector3 localVertex in meshFilter.sharedMesh.vertices)
			{
				Vector3 vertex = meshFilter.transform.TransformPoint(localVertex);
				// Both points are in world space, so the distance is in world units.
				float distance = Vector3.Distance(transform.position, vertex);
				if(distance < closestDistance)
				{
					closestDistance = distance;
					closestPoint = vertex;
				}
			}
		}
		// Vector3.zero stands for "nothing found", so with no other mesh filters in the scene the
		// point stays where it is.
		if(closestPoint != Vector3.zero)
		{
			transform.position = closestPoint;
		}
	}
}
