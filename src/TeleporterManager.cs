/*
 * Manages the Teleporter objects of a level part. After the base populate, each teleporter's
 * destination is replaced by the loaded teleporter whose name and position match it, so links
 * point at live objects. SetObjectProperties gives each teleporter a self-lit cube mesh and a
 * trigger collider. Newly added teleporters target themselves by default.
 */
using ObmeLor.Common.JsonParser;
using UnityEngine;

public class TeleporterManager : LevelPartObjectManager<Teleporter>
{
	public TeleporterManager() : base() {}

	public override void Populate(JsonReader reader)
	{
		base.Populate(reader);

		// Set destination transforms after loading.
		foreach (Teleporter teleporter in _objects)
		{
			// A match needs both the same name and Vector3 equality, which Unity compares
			// approximately. Unmatched destinations keep their original transform.
			string destinationName = teleporter.Destination.name;
			Vector3 destinationPos = teleporter.Destination.position;
			foreach (Teleporter otherTeleporter in _objects)
			{
				if (destinationName == otherTeleporter.name &&
					destinationPos == otherTeleporter.transform.position)
				{
					teleporter.Destination = otherTeleporter.transform;
					break;
				}
			}
		}
	}
	
	public override Teleporter SetObjectProperties(Teleporter obj)
	{
		// A temporary cube supplies its built-in mesh and a copy of its material, then is
		// destroyed below.
		GameObject newTeleporter = GameObject.CreatePrimitive(PrimitiveType.Cube);
		Mesh newTeleporterMesh = newTeleporter.GetComponent<MeshFilter>().sharedMesh;
		Material newTeleporterMat = new Material(newTeleporter.GetComponent<Renderer>().sharedMaterial);
		newTeleporterMat.shader = Shader.Find("Self-Illumin/Diffuse");
		obj.gameObject.AddComponent<MeshFilter>().sharedMesh = newTeleporterMesh;
		obj.gameObject.AddComponent<MeshRenderer>();
		obj.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		obj.gameObject.GetComponent<Renderer>().material = newTeleporterMat;
		obj.transform.localScale = new Vector3(3.0f, 8.0f, 3.0f);
		obj.SetColor();
		Object.DestroyImmediate(newTeleporter, true);
		return obj;
	}
	
	public override void ShowGUI() {}

	public override GameObject AddAtPosition(Vector3 position)
	{
		GameObject obj = base.AddAtPosition(position);

		// Set default destination.
		Teleporter teleporter = _objects[_objects.Count - 1];
		teleporter.Destination = teleporter.transform;
		
		return obj;
	}
}
