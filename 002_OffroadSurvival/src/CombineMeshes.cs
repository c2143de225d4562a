/*
 * Merges the meshes of this object's children into one combined mesh per material, so each
 * material draws as a single child object. A first pass collects every non-null shared material as
 * a dictionary key; a second pass adds each mesh filter's mesh to the list for its renderer's
 * material and hides that renderer; a last pass creates one child per material and builds its mesh
 * from that list.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineMeshes : MonoBehaviour {


    void Start()
    {
        Matrix4x4 myTransform = transform.worldToLocalMatrix;

        Dictionary<Material, List<CombineInstance>> combineInstanceArrays = new Dictionary<Material, List<CombineInstance>>();

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            foreach (var sharedMaterial in meshRenderer.sharedMaterials)
            {
                if (sharedMaterial != null && !combineInstanceArrays.ContainsKey(sharedMaterial))
                    combineInstanceArrays.Add(sharedMaterial, new List<CombineInstance>());
            }
        }

        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter meshFilter in meshFilters)
        {
            if (meshFilter.sharedMesh == null) continue;
            CombineInstance ci = new CombineInstance();
            ci.mesh = meshFilter.sharedMesh;
            // Child-to-world followed by world-to-this-object puts the combined vertices in this
            // object's local space, which matches the new child placed at zero position, identity
            // rotation and unit scale.
            ci.transform = myTransform * meshFilter.transform.localToWorldMatrix;
            combineInstanceArrays[meshFilter.GetComponent<Renderer>().sharedMaterial].Add(ci);

            meshFilter.GetComponent<Renderer>().enabled = false;
        }

        foreach (Material material in combineInstanceArrays.Keys)
        {
            var go = new GameObject("Combined mesh");
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = Vector3.zero;
            go.AddComponent(typeof(MeshFilter));
            go.AddComponent<MeshRenderer>();
            go.GetComponent<Renderer>().material = material;
            MeshFilter filter =go.GetComponent<MeshFilter>();
            // The two true flags merge all instances into a single submesh and apply each
            // instance's transform.
            filter.mesh.CombineMeshes(combineInstanceArrays[material].ToArray(), true, true);
        }
    }
}
