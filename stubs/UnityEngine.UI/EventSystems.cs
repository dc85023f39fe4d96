// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem): plain behaviours; input is not routed to the UI (the host calls a button's method or Button.onClick.Invoke()).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
    }
}
