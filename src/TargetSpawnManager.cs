/*
 * Target spawns use the shared load, save and placement logic; each object gets a green
 * self-illuminated sphere copied from a temporary primitive and the TargetSpawnPoint tag.
 */
using System;
using ObmeLor.Common.JsonParser;
using UnityEngine;

public class TargetSpawnManager : LevelPartObjectManager<TargetSpawn>
{
    public TargetSpawnManager () : base ()
    {

    }

    public override TargetSpawn SetObjectProperties (TargetSpawn obj)
    {
        GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Mesh mesh = sphere.GetComponent<MeshFilter>().sharedMesh;
        Material tmpMaterial = new Material (sphere.GetComponent<Renderer>().sharedMaterial);

        tmpMaterial.color = Color.green;
        tmpMaterial.shader = Shader.Find("Self-Illumin/Diffuse");

        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = tmpMaterial;

        obj.gameObject.tag = "TargetSpawnPoint";

        // The temporary sphere is removed once its shared mesh and a material copy are on the
        // spawn object.
        UnityEngine.Object.DestroyImmediate(sphere, true);

        return obj;
    }

    public override void ShowGUI ()
    {
        
    }
}
