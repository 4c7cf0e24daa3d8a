/*
 * Builds the editor marker for dynamic elements: a translucent white cube taken from a temporary
 * primitive, tagged with the type name and sized through the element's own UpdateSize. Elements
 * placed through AddAtPosition then get a random size.
 */
using UnityEngine;

public class DynamicElementManager : LevelPartObjectManager<DynamicElement>
{
    public override DynamicElement SetObjectProperties(DynamicElement obj)
    {
        GameObject primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Mesh cube = primitive.GetComponent<MeshFilter>().sharedMesh;
        Material material = new Material(primitive.GetComponent<Renderer>().sharedMaterial);
        material.shader = Shader.Find("Transparent/Diffuse");
        Color newColor = UnityEngine.Color.white;
        // An alpha of 0.4 under the transparent shader lets objects behind the cube show through.
        newColor.a = 0.4f;
        material.color = newColor;
        obj.gameObject.AddComponent<MeshFilter>().sharedMesh = cube;
        obj.gameObject.AddComponent<MeshRenderer>();
        obj.gameObject.GetComponent<Renderer>().material = material;
        obj.gameObject.tag = _typeName;
        // Reapplies the element's current Size through UpdateSize once the mesh and renderer
        // exist.
        obj.UpdateSize(obj.Size);
        GameObject.DestroyImmediate(primitive, true);

        return obj;
    }

    public override void ShowGUI()
    {
        
    }

    public override GameObject AddAtPosition(Vector3 position)    
    {
        GameObject result = base.AddAtPosition(position);
        // The base is taken to append the new piece last; the size is picked at random from Small
        // through Large inclusive, hence the +1.
        _objects[_objects.Count - 1].UpdateSize((DynamicElementSize)UnityEngine.Random.Range((int)DynamicElementSize.Small, (int)DynamicElementSize.Large + 1));
        return result;
    }

}
