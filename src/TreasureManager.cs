/*
 * Gives each Treasure a visible marker: a yellow self-lit sphere at six times its scale, tagged
 * with the manager's type name.
 */
using UnityEngine;

public class TreasureManager : LevelPartObjectManager<Treasure>
{
	public TreasureManager() : base() {}
	
	public override Treasure SetObjectProperties(Treasure obj)
	{
		// The temporary sphere only supplies a mesh and material and is destroyed once both are
		// copied.
		GameObject newTreasureIcon = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		Mesh newTreasureMesh = newTreasureIcon.GetComponent<MeshFilter>().sharedMesh;
		Material newTreasureMat = new Material(newTreasureIcon.GetComponent<Renderer>().sharedMaterial);
		newTreasureMat.color = Color.yellow;
		newTreasureMat.shader = Shader.Find("Self-Illumin/Diffuse");
		obj.gameObject.AddComponent<MeshFilter>().sharedMesh = newTreasureMesh;
		obj.gameObject.AddComponent<MeshRenderer>();
		obj.gameObject.GetComponent<Renderer>().material = new Material(newTreasureMat);
		// The tag must be defined in Unity's tag list, or the assignment throws.
		obj.gameObject.tag = _typeName;
		obj.transform.localScale *= 6.0f;
		Object.DestroyImmediate(newTreasureIcon, true);
		return obj;
	}
	
	public override void ShowGUI() {}
}
