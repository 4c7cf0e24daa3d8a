/*
 * Team spawns use the shared load, save and placement logic. Each object gets a cylinder with a
 * self-illuminated material, has its team reapplied, and gets a tag equal to the type name.
 */
using UnityEngine;
using ObmeLor.Common.JsonParser;

public class TeamSpawnManager : LevelPartObjectManager<TeamSpawn>
{
    public TeamSpawnManager () : base ()
    {

    }

    public override TeamSpawn SetObjectProperties (TeamSpawn obj)
    {
        GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        Mesh mesh = cylinder.GetComponent<MeshFilter>().sharedMesh;
        Material tmpMaterial = new Material (cylinder.GetComponent<Renderer>().sharedMaterial);

        tmpMaterial.shader = Shader.Find("Self-Illumin/Diffuse");

        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = tmpMaterial;

        obj.ChangeTeam(obj.Team);
        // The tag is typeof(TeamSpawn).ToString(), so that tag has to be defined in the project.
        obj.gameObject.tag = _typeName;

        Object.DestroyImmediate(cylinder, true);

        // Writes ActionRange back through its setter with the same x and y.
        obj.ActionRange = new Vector2 (obj.ActionRange.x, obj.ActionRange.y);

        return obj;
    }

    public override void ShowGUI ()
    {

    }
}
