/*
 * Flag spawns use the shared load, save and placement logic. Each object gets a cylinder mesh with
 * a self-illuminated material, has its current team reapplied, and is tagged with the type name.
 */
using UnityEngine;
using ObmeLor.Common.JsonParser;

public class FlagSpawnManager : LevelPartObjectManager<FlagSpawn>
{
    public FlagSpawnManager () : base ()
    {

    }

    public override FlagSpawn SetObjectProperties (FlagSpawn obj)
    {
        GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        Mesh mesh = cylinder.GetComponent<MeshFilter>().sharedMesh;
        Material tmpMaterial = new Material (cylinder.GetComponent<Renderer>().sharedMaterial);

        tmpMaterial.shader = Shader.Find("Self-Illumin/Diffuse");

        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = tmpMaterial;

        obj.ChangeTeam(obj.Team);
        // The tag is typeof(FlagSpawn).ToString(), so that tag has to be defined in the project.
        obj.gameObject.tag = _typeName;

        Object.DestroyImmediate(cylinder, true);

        return obj;
    }

    public override void ShowGUI ()
    {

    }
}
