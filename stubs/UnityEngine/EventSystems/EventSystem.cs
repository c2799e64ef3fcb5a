// Stand-in for Unity's EventSystem (plain: nothing is raycast; the host calls the handlers).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
    }
}
