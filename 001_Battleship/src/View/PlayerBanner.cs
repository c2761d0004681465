/*
 * Shows one player's name, commander avatar, energy, life count and life bar, plus an optional
 * fleet preview, all read from a GamePlayer. Init must run before anything else: it stores the
 * player, sizes the LifeBar to the total compartment count and loads the avatar. Refresh copies
 * the current energy and intact compartment count into cached fields and redraws from them.
 * IsReady compares those cached fields with the player's live values, so it returns true only
 * while the view matches the model as of the last Refresh.
 */
using Battleship.Data;
using Battleship.UI;
using Battleship.UI.Elements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils = Battleship.Utils;

namespace Battleship.View
{
    public class PlayerBanner : MonoBehaviour, IView
    {
        [SerializeField] private TextMeshProUGUI m_NameLabel;
        [SerializeField] private Image m_CommanderAvatar;
        [SerializeField] private Transform m_EnergyBg;
        [SerializeField] private TextMeshProUGUI m_EnergyLabel;
        [SerializeField] private TextMeshProUGUI m_LifeLabel;
        [SerializeField] private LifeBar m_Lifebar;
        [SerializeField] private FleetPreview m_FleetPreview;

        /// <summary>
        /// Found by name in Init, and null if there is no "HitPointGlow" child.
        /// </summary>
        private Transform m_HitPointGlow;
        private string m_PlayerName;
        private int m_PlayerEnergy;
        private int m_PlayerLife;

        private GamePlayer m_Player;

        private Sprite m_DefaultAvatar;

        public LifeBar LifeBar {
            get{return m_Lifebar;}
        }

        public Transform HitPointGlow {
            get {return m_HitPointGlow;}
        }

        public Image CommanderAvatar {
            get {return m_CommanderAvatar;}
        }

        public TextMeshProUGUI energyLabel {
            get {return m_EnergyLabel;}
        }

        public void Init(GamePlayer player, bool isActiveFrame, bool isOpponent,bool hideEnergy = false)
        {
            m_Player = player;
            m_PlayerName = Utils.StandardizeFBDisplayName(m_Player.playerdisplayName);
            m_PlayerEnergy = m_Player.Energy;
            // Life is counted as intact compartments, while the life bar is sized by all
            // compartments, so each compartment maps to one segment.
            m_PlayerLife = m_Player.GetNumIntactCompartments(true);

            if(m_EnergyBg != null) {
                // The energy background is optional, so it is null-checked, and it is shown unless
                // hideEnergy is set.
                m_EnergyBg.gameObject.SetActive(hideEnergy == false);

            }
            m_Lifebar.Init(m_Player.GetNumCompartments(), isActiveFrame, isOpponent);

            m_NameLabel.text = m_PlayerName;
            m_CommanderAvatar.sprite = ResourceManager.LoadCommanderTexture(string.Format("{0}_AVATAR",m_Player.commanderId));
            // Kept so that _UpdateView can put this sprite back on every refresh, undoing any swap
            // made through the CommanderAvatar property.
            m_DefaultAvatar = m_CommanderAvatar.sprite;

            if(m_FleetPreview != null)
            {
                m_FleetPreview.Init(player);
            }

            m_HitPointGlow = transform.Find("HitPointGlow");

            if(m_EnergyLabel != null) {
                // The energy label starts at "0" rather than m_PlayerEnergy, and the real value
                // appears only after the first Refresh.
                m_EnergyLabel.text = "0";
            }
        }

        /// <summary>
        /// instant is not read, and the update always happens immediately.
        /// </summary>
        public void Refresh(bool instant)
        {
            m_PlayerEnergy = m_Player.Energy;
            m_PlayerLife = m_Player.GetNumIntactCompartments(true);
            _UpdateView();
        }

        public bool IsReady()
        {
            return (m_Player.GetNumIntactCompartments(true)== m_PlayerLife) && (m_PlayerEnergy == m_Player.Energy);
        }

        public void SetShipDestroyed(Ship ship)
        {
            if (m_FleetPreview != null)
            {
                // Looks up the preview by the ship's fleetIndex. Nothing happens if there is no
                // fleet preview or no matching entry.
                ShipPreview preview = m_FleetPreview.GetShipPreview(ship.fleetIndex);
                if (preview != null)
                {
                    preview.SetAsSunk();
                }
            }
        }

        public void Destroy()
        {

        }

        private void _UpdateView()
        {
            if (m_CommanderAvatar != null)
            {
                m_CommanderAvatar.sprite = m_DefaultAvatar;
            }

            if (m_EnergyLabel != null)
            {
                m_EnergyLabel.text = m_PlayerEnergy.ToString();
            }

            if (m_LifeLabel != null)
            {
                m_LifeLabel.text = m_PlayerLife.ToString();
            }

            // Colors the first m_PlayerLife segments active and the rest inactive.
            m_Lifebar.UpdateLife(m_PlayerLife);
        }


    }
}
