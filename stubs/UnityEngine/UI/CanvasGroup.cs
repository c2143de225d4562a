// Stand-in for Unity's UI: CanvasGroup (keeps blocksRaycasts) and the ICanvasRaycastFilter interface.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] bool m_BlocksRaycasts = true;

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}
