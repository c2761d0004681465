// Stands in for UnityEngine.EventSystems.IEventSystemHandler: the mark of a UI event receiver.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
