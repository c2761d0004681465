using UnityEngine;

namespace Battleship.UI
{
    /// <summary>
    /// Holds no behaviour yet; both Unity message methods are empty.
    /// </summary>
    public class ShopEntryDetails : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
