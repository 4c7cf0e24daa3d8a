/*
 * Flag deposit spawns use the shared load, save and placement logic; each object just gets an
 * empty MeshFilter and MeshRenderer.
 */
using ObmeLor.Common.JsonParser;
using UnityEngine;

public class FlagDepositSpawnManager : LevelPartObjectManager<FlagDepositSpawn>
{
    public FlagDepositSpawnManager () : base ()
    {

    }

    public override FlagDepositSpawn SetObjectProperties (FlagDepositSpawn obj)
    {
        obj.gameObject.AddComponent<MeshFilter>();
        obj.gameObject.AddComponent<MeshRenderer>();

        return obj;
    }

    public override void ShowGUI ()
    {
        
    }
}
