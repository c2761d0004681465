using UnityEngine;
using Battleship;
using FENLEREN.Utils;
using Battleship.Data;
using Battleship.Data.API;
using Battleship.UI.Social;
using FENLEREN;
using FENLEREN.Serialization;
using Battleship.Audio;
using Battleship.Data.API.Model;
using Battleship.Data.DTO;
using Battleship.Data.Profile;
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
