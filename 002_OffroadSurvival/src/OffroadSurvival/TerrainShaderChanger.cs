/*
 * On Start, picks the shader of the mesh's first material by whether QualityManager reports OpenGL
 * ES 3 support, using the high-quality shader if so and the low-quality one otherwise.
 */
using UnityEngine;

namespace OffroadSurvival
{
public class TerrainShaderChanger : MonoBehaviour
{
    [SerializeField] private Shader lowQualityShader = null;
    [SerializeField] private Shader highQualityShader = null;

    private Renderer renderer      = null;
    private void Start()
    {
        renderer = GetComponent<MeshRenderer>();

        // A missing renderer or either unassigned shader leaves the material untouched.
        if (renderer == null || lowQualityShader == null || highQualityShader == null)
            return;

        if (QualityManager.Instance.OpenGLES3Support && renderer.materials.Length > 0)
            renderer.materials[0].shader = highQualityShader;
        else if (!QualityManager.Instance.OpenGLES3Support && renderer.materials.Length > 0)
            renderer.materials[0].shader = lowQualityShader;

    }
}
}
