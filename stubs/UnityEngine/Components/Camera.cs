// Stand-in for Unity: Camera. Nothing is rendered; WorldToScreenPoint is a plain perspective (or
// orthographic) projection of the camera's transform onto Screen.width x Screen.height.
using System;
#pragma warning disable CS0649 // the projection fields are set by serialized data

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;

        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = Screen.height * 0.5f;
            float scale = m_Orthographic ? half / m_OrthographicSize : half / (MathF.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * p.z);
            return new Vector3(Screen.width * 0.5f + p.x * scale, half + p.y * scale, p.z);
        }
    }
}
