/*
 * Turns each enemy spawn into a magenta self-lit sphere tagged EnemySpawnPoint. The primitive that
 * supplies the mesh and base material is destroyed right after.
 */
using UnityEngine;

public class EnemySpawnManager : LevelPartObjectManager<EnemySpawn>
{
    public override EnemySpawn SetObjectProperties(EnemySpawn obj)
    {
        GameObject primitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Mesh cube = primitive.GetComponent<MeshFilter>().sharedMesh;
        Material material = new Material(primitive.GetComponent<Renderer>().sharedMaterial);
        material.color = UnityEngine.Color.magenta;
        material.shader = Shader.Find("Self-Illumin/Diffuse");
        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = cube;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = material;
        obj.gameObject.tag = "EnemySpawnPoint";
        // The material was copied with new Material, so destroying the primitive leaves the
        // spawn's own material in place.
        GameObject.DestroyImmediate(primitive, true);

        return obj;
    }

    public override void ShowGUI()
    {
        
    }
}
