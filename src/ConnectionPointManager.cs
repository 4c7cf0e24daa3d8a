/*
 * Gives each connection point a visible marker sphere. A temporary primitive lends its mesh and a
 * copied material, tinted white with a self-lit shader, and the primitive is destroyed once the
 * point holds its own components.
 */
using UnityEngine;

public class ConnectionPointManager : LevelPartObjectManager<ConnectionPoint>
{
    public override ConnectionPoint SetObjectProperties(ConnectionPoint obj)
    {
        GameObject primitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Mesh cube = primitive.GetComponent<MeshFilter>().sharedMesh;
        Material material = new Material(primitive.GetComponent<Renderer>().sharedMaterial);
        material.color = UnityEngine.Color.white;
        material.shader = Shader.Find("Self-Illumin/Diffuse");
        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = cube;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = material;
        obj.gameObject.tag = _typeName;
        // Enlarges the sphere sixfold from its current scale, so a unit scale becomes 6.
        obj.transform.localScale *= 6f;
        GameObject.DestroyImmediate(primitive, true);

        return obj;
    }

    public override void ShowGUI()
    {
        
    }
}
