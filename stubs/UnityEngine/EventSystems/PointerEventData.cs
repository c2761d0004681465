// Stands in for UnityEngine.EventSystems.PointerEventData: a pointer press handed to the UI handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
