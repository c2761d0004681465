using UnityEngine;
using Battleship;
using FENLEREN.Utils;
using Battleship.Data;
using FENLEREN;
using Battleship.Audio;
using FENLEREN.Purchasing;
using TMPro;
using UnityEngine.UI;

namespace Battleship.UI
{
    /// <summary>
    /// Holds no behaviour yet. ShopTabControlEntry looks this component up on its tab panel.
    /// </summary>
    public class ShopPanel : MonoBehaviour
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
