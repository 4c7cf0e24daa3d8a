using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bakes several skinned meshes (a character's armour pieces) into one skinned mesh with one
/// material, whose texture is an atlas of the pieces' textures. The pieces are switched off. The
/// new mesh, material and atlas belong to the caller, which destroys them.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
    private const string COMBINED_OBJECT_NAME = "CombinedMeshes";
    private const int ATLAS_PADDING = 2;
    private const int ATLAS_MAX_SIZE = 2048;

    /// <summary>
    /// Returns the combined renderer, a new child of this object, or null when there is nothing to
    /// combine.
    /// </summary>
    public SkinnedMeshRenderer CombineMeshes(SkinnedMeshRenderer[] renderers)
    {
        if (renderers == null || renderers.Length == 0)
        {
            return null;
        }

        var textures = new Texture2D[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            textures[i] = renderers[i].sharedMaterial.mainTexture as Texture2D;
        }

        var atlas = new Texture2D(ATLAS_MAX_SIZE, ATLAS_MAX_SIZE);
        Rect[] atlasRects = atlas.PackTextures(textures, ATLAS_PADDING, ATLAS_MAX_SIZE);

        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uvs = new List<Vector2>();
        var triangles = new List<int>();
        var boneWeights = new List<BoneWeight>();
        var bones = new List<Transform>();
        var bindposes = new List<Matrix4x4>();

        for (int i = 0; i < renderers.Length; i++)
        {
            Mesh mesh = renderers[i].sharedMesh;
            int vertexOffset = vertices.Count;
            int boneOffset = bones.Count;
            Rect atlasRect = atlasRects[i];

            vertices.AddRange(mesh.vertices);
            normals.AddRange(mesh.normals);

            // Each piece's texture coordinates are moved into its rectangle of the atlas.
            foreach (Vector2 uv in mesh.uv)
            {
                uvs.Add(new Vector2(atlasRect.x + uv.x * atlasRect.width, atlasRect.y + uv.y * atlasRect.height));
            }

            foreach (int index in mesh.triangles)
            {
                triangles.Add(index + vertexOffset);
            }

            // Bone indices point into the combined bone list, where this piece's bones start at
            // boneOffset.
            foreach (BoneWeight weight in mesh.boneWeights)
            {
                BoneWeight shifted = weight;
                shifted.boneIndex0 += boneOffset;
                shifted.boneIndex1 += boneOffset;
                shifted.boneIndex2 += boneOffset;
                shifted.boneIndex3 += boneOffset;
                boneWeights.Add(shifted);
            }

            bones.AddRange(renderers[i].bones);
            bindposes.AddRange(mesh.bindposes);

            renderers[i].gameObject.SetActive(false);
        }

        var combinedMesh = new Mesh();
        combinedMesh.vertices = vertices.ToArray();
        combinedMesh.normals = normals.ToArray();
        combinedMesh.uv = uvs.ToArray();
        combinedMesh.triangles = triangles.ToArray();
        combinedMesh.boneWeights = boneWeights.ToArray();
        combinedMesh.bindposes = bindposes.ToArray();
        combinedMesh.RecalculateBounds();

        var material = new Material(renderers[0].sharedMaterial);
        material.mainTexture = atlas;

        var combinedObject = new GameObject(COMBINED_OBJECT_NAME);
        combinedObject.transform.parent = transform;
        combinedObject.transform.ResetTransformLocally();

        var combinedRenderer = combinedObject.AddComponent<SkinnedMeshRenderer>();
        combinedRenderer.sharedMesh = combinedMesh;
        combinedRenderer.bones = bones.ToArray();
        combinedRenderer.rootBone = renderers[0].rootBone;
        combinedRenderer.material = material;

        return combinedRenderer;
    }
}
