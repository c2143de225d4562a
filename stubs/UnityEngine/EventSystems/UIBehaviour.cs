// Stand-in for Unity's UI: UIBehaviour, the base of the UI components, and the EventSystem that a
// PointerEventData belongs to (nothing here raycasts or dispatches input).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour { }
}
