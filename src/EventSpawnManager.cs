/*
 * Marks event spawns with a white self-lit capsule tagged EventSpawnPoint, taking its mesh and
 * material from a throwaway primitive. ShowGUI draws nothing for this type.
 */
using UnityEngine;

public class EventSpawnManager : LevelPartObjectManager<EventSpawn>
{
	#region Fields
	#endregion

	#region Properties
	#endregion

	#region MonoBehaviour
	#endregion

	#region Methods

    public override EventSpawn SetObjectProperties(EventSpawn obj)
    {
        // The primitive only lends its shared mesh and a material to copy. DestroyImmediate
        // removes it at the end, so no stray capsule stays in the scene.
        GameObject primitive = GameObject.CreatePrimitive(PrimitiveType.Capsule);
        Mesh cube = primitive.GetComponent<MeshFilter>().sharedMesh;
        Material material = new Material(primitive.GetComponent<Renderer>().sharedMaterial);
        material.color = UnityEngine.Color.white;
        material.shader = Shader.Find("Self-Illumin/Diffuse");
        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = cube;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = material;
        obj.gameObject.tag = "EventSpawnPoint";
        GameObject.DestroyImmediate(primitive, true);

        return obj;
    }

    public override void ShowGUI()
    {
	
    }

	#endregion

	#region Serialization
	#endregion
}
