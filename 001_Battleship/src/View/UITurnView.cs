/*
 * Lays out and colours the two grid headers over their placeholders and sets the turn and fleet
 * labels. Init stores the game and the placeholders. UpdateHeaderPosition replaces the
 * placeholders, marks the layout dirty and can refresh at once. Refresh records the game's current
 * turn, and IsReady compares against it, so the view is ready only once it has been refreshed for
 * that turn.
 */
using Battleship.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Battleship.View
{
	public class UITurnView : MonoBehaviour, IView
	{
		[SerializeField] TextMeshProUGUI m_TurnLabel;
		[SerializeField] TextMeshProUGUI m_FleetLabel;
		[SerializeField] UnityEngine.UI.Extensions.Gradient m_OffenseGridHeader;
		[SerializeField] Image m_DefenseGridHeader;

		Game m_Game;

		/// <summary>
		/// Each of these two arrays needs at least two colours, because Refresh reads index 0 and
		/// index 1.
		/// </summary>
		public Color[] m_PlayerHeaderGradientColors = new Color[2];
		public Color[] m_OpponentHeaderGradientColors = new Color[2];

		private int m_Turn;

		private Transform m_OffenseGridPlaceholder;
		private Transform m_DefenseGridPlaceholder;

		

		private bool isDirty = true;

		public void Init(Game game, Transform oGPlaceholder, Transform dGPlaceholder)
		{
			m_Game = game;
			UpdateHeaderPosition(oGPlaceholder, dGPlaceholder);
		}

		public void Destroy()
		{

		}

		/// <summary>
		/// m_Turn starts at 0, so before any Refresh this is true only when the game's turn is also
		/// 0.
		/// </summary>
		public bool IsReady()
		{
            bool ready = (m_Game.currentTurn == m_Turn);
            return ready;
		}

		/// <summary>
		/// Marks the layout dirty, so the next Refresh places the headers over the new
		/// placeholders.
		/// </summary>
		public void UpdateHeaderPosition(Transform oG, Transform dG, bool instant = false)
		{
			m_OffenseGridPlaceholder = oG;
			m_DefenseGridPlaceholder = dG;

			isDirty = true;
			if (instant) Refresh(instant);
		}

		public void Refresh(bool instant)
		{
			m_Turn = m_Game.currentTurn;

			bool isPlayerTurn = m_Game.currentPlayerTurn == m_Game.GetLocalPlayer().playerId;
			bool showOwnGrid = m_Game.GetCurrentPlayer().Logic.ShowOwnGrid();

			// Header placement needs both placeholders set; the labels below are updated either
			// way.
			if (isDirty && m_OffenseGridPlaceholder != null && m_DefenseGridPlaceholder != null)
			{
				// On the local player's turn, when the current player's logic does not show its
				// own grid, the offense header sits over the offense placeholder. In every other
				// case the two headers swap places.
				RectTransform activeHeader = (isPlayerTurn && !showOwnGrid ? m_OffenseGridHeader.transform : m_DefenseGridHeader.transform) as RectTransform;
				RectTransform inactiveHeader = (isPlayerTurn && !showOwnGrid ? m_DefenseGridHeader.transform : m_OffenseGridHeader.transform) as RectTransform;
				RectTransform rtOffenseGridPH = m_OffenseGridPlaceholder.transform as RectTransform;
				RectTransform rtDefenseGridPH = m_DefenseGridPlaceholder.transform as RectTransform;

				// Only the x position and the width come from the placeholders; each header keeps
				// its own y position and height.
				activeHeader.anchoredPosition = new Vector2(rtOffenseGridPH.anchoredPosition.x, activeHeader.anchoredPosition.y);
				inactiveHeader.anchoredPosition = new Vector2(rtDefenseGridPH.anchoredPosition.x, inactiveHeader.anchoredPosition.y);

				activeHeader.sizeDelta = new Vector2(rtOffenseGridPH.sizeDelta.x, activeHeader.sizeDelta.y);
				inactiveHeader.sizeDelta = new Vector2(rtDefenseGridPH.sizeDelta.x, inactiveHeader.sizeDelta.y);

				// The solid defense header uses the first player colour on the local player's turn
				// and the second opponent colour otherwise.
				m_DefenseGridHeader.color = isPlayerTurn ? m_PlayerHeaderGradientColors[0] : m_OpponentHeaderGradientColors[1];

				Color active = isPlayerTurn ? m_PlayerHeaderGradientColors[0] : m_OpponentHeaderGradientColors[0];
				Color inactive = isPlayerTurn ? m_PlayerHeaderGradientColors[1] : m_OpponentHeaderGradientColors[1];
				// Showing the current player's own grid reverses the direction of the offense
				// header's gradient.
				m_OffenseGridHeader.Vertex1 = showOwnGrid ? inactive : active;
				m_OffenseGridHeader.Vertex2 = showOwnGrid ? active : inactive;
			}

			m_TurnLabel.text = isPlayerTurn ? Utils.GetTranslation("Battle/Text/YourTurn", false) : Utils.GetTranslation("Battle/Text/EnemyTurn", false);
			// The fleet label reads as the player's own fleet only on the local player's turn when
			// the current player's own grid is not being shown.
			m_FleetLabel.text = isPlayerTurn && !showOwnGrid ? Utils.GetTranslation("Battle/Text/YourFleet", false) : Utils.GetTranslation("Battle/Text/EnemyFleet", false);
		}
	}
}
