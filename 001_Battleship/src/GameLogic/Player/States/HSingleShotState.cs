/*
 * Fires single shots at the opponent's grid on mouse release, as long as a transition rule allows
 * another shot. Update arms itself only when the press began away from a game object under the
 * pointer. On release it executes a single-shot action at the cell beneath the pointer and returns
 * true on success. The same rule decides whether GetIcon and GetInstructions show anything.
 */
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.GameLogic.Rules;
using Battleship.View.Grid;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
	public class HSingleShotState : PlayerState
	{
		private static bool s_RequireMouseOverCell = true;

		bool m_IsPointerActive = false;
		bool m_CanFire = false;

		public HSingleShotState(Data.Game game, Data.GamePlayer player) : base(game, player)
		{
		}

		private void _CheckCanFire()
		{
			// m_CanFire is true exactly when the rule's Check returns true.
			const bool FIRE_RESULT = true;
			HasNotReachedShotLimitOrPreviousWasHitTransitionRule fireableRule = new HasNotReachedShotLimitOrPreviousWasHitTransitionRule();
			m_CanFire = (fireableRule.Check(m_Game, m_Player) == FIRE_RESULT);
		}

		public override void Enter()
		{
			base.Enter();

			// Cleared so that input is ignored until a new press is checked in Update.
			m_IsPointerActive = false;
			_CheckCanFire();
		}

		private bool _IsValidCell(Data.Cell cell)
		{
			return cell.IsAttackable(false, true);
		}

		[DebugFunction("Toggles whether single shot requires mouse to be over selected cell when firing")]
		public static void ToogleSingleShotMouseOverCellRequired()
		{
			s_RequireMouseOverCell = !s_RequireMouseOverCell;
		}

		public override bool Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Decided at press time, so a press that starts over a game object blocks the
				// release from firing, even if the pointer then moves onto the grid.
				m_IsPointerActive = !FENLEREN.Singleton<GameController>.Instance.IsPointerOverGameObject();
			}
			if (!m_IsPointerActive)
			{
				return false;
			}

			if (Input.GetMouseButtonUp(0))
			{
				IGridView opponentGrid = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;

				ICellView closestCell = opponentGrid.GetCellByPosition(Input.mousePosition);
				if (closestCell != null && closestCell.data != null)
				{
					Coord selectedCell = closestCell.data.id;
					ActionSingleShot action = new ActionSingleShot(m_Player.playerId, selectedCell);
					// The cell is not checked here; the result of ExecuteAction decides, and only
					// NoError refreshes m_CanFire and ends the update with true.
					EActionErrorCode result = m_Game.ExecuteAction(action);
					if (result == EActionErrorCode.NoError)
					{
						_CheckCanFire();
						return true;
					}
				}
			}

			return false;
		}

		public override void Exit()
		{
			m_IsPointerActive = false;
		}

		public override Sprite GetIcon()
		{
			HasNotReachedShotLimitOrPreviousWasHitTransitionRule fireableRule = new HasNotReachedShotLimitOrPreviousWasHitTransitionRule();
			// When the rule fails, no icon is loaded and null is returned.
			if (fireableRule.Check(m_Game, m_Player))
			{
				Sprite icon = Resources.Load<Sprite>("Textures/Abilities/IconPlayerSS");
				return icon;
			}
			return null;
		}

		public override string GetInstructions()
		{
			HasNotReachedShotLimitOrPreviousWasHitTransitionRule fireableRule = new HasNotReachedShotLimitOrPreviousWasHitTransitionRule();
			if (fireableRule.Check(m_Game, m_Player))
			{
				return Utils.GetTranslation("Battle/SingleShot/Description");
			}
			// An empty string is returned when no further shot is allowed.
			return string.Empty;
		}

	}
}
