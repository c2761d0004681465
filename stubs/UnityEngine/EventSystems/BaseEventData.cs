// Stands in for UnityEngine.EventSystems.BaseEventData: the data a UI event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
