// Stands in for UnityEngine.UI.GraphicRaycaster: the switch for pointer hits on a canvas; no hit test is made.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
