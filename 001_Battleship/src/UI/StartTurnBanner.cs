/*
 * Sets up the turn banner for the player's or the enemy's turn, and reuses it to show the
 * end-of-game result.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FENLEREN.Utils;

namespace Battleship.UI
{
    public class StartTurnBanner : TwoStateBanner
    {

        [SerializeField] private Image m_EnergyBonus;
        
        public Image energyBonusImage => m_EnergyBonus;

        public override void Init(bool playerTurn)
        {
            Material newMaterial = new Material(m_Label.fontMaterial);
            newMaterial.SetColor("_OutlineColor", playerTurn ? m_FirstStateColor : m_SecondStateColor);
            m_Label.fontMaterial = newMaterial;

            m_Label.text = Utils.GetTranslation(string.Format("Battle/Text/{0}", (playerTurn ? "YourTurn" : "EnemyTurn")));
            m_BannerImage.sprite = playerTurn ? m_FirstStateSprite : m_SecondStateSprite;

            // The energy bonus image is shown only on the player's turn.
            m_EnergyBonus.gameObject.SetActive(playerTurn);
        }

        /// <summary>
        /// With useSameColor left true, a loss also gets the first-state colour and sprite, so only
        /// the text differs. For example, playerWin false with useSameColor false uses the second
        /// state. The energy bonus is always hidden here.
        /// </summary>
        public void InitEndGame(bool playerWin, bool useSameColor = true)
        {
            Material newMaterial = new Material(m_Label.fontMaterial);
            newMaterial.SetColor("_OutlineColor", playerWin || useSameColor ? m_FirstStateColor : m_SecondStateColor);
            m_Label.fontMaterial = newMaterial;

            m_Label.text = Utils.GetTranslation(string.Format("Battle/Text/{0}", playerWin ? "YouWin" : "YouLost"));
            m_BannerImage.sprite = playerWin || useSameColor ? m_FirstStateSprite : m_SecondStateSprite;

            m_EnergyBonus.gameObject.SetActive(false);
        }
    }
}
