/*
 * Confirmation state for the radar ability. Enter highlights every attackable cell on the
 * opponent's grid. Accept asks the opponent for a random intact ship compartment and sends that
 * compartment's grid coordinate as a radar action. Because the code picks the target, not the
 * player, Update only reports whether Exit has run. On success the state logs an analytics event
 * and exits; Exit removes the highlights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FENLEREN.Analytics;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;

namespace Battleship.GameLogic.Player.States
{
	public class HRadarState : PlayerState
	{
		IGridView m_GridView;
		bool m_Exit = false;

		List<IGridAttachment> m_HighlightedCells = new List<IGridAttachment>();

		public HRadarState(Game game, GamePlayer player) : base (game, player)
		{
		}

		public override void Enter()
		{
			base.Enter();

			m_Exit = false;
			Grid grid = m_Game.GetOpponentForPlayer(m_Player.playerId).grid;
			m_GridView = m_Game.GetOpponentForPlayer(m_Player.playerId).UIGridView;
			for (int i = 0; i < grid.cellList.Length; i++)
			{
				Cell c = grid.cellList[i];
				if (c.IsAttackable())
				{
					IGridCellAttachment highlight = m_GridView.attachmentFactory.CreateCellHighlight(c.id);
					m_HighlightedCells.Add(highlight);
				}
			}
		}

		public override bool Update()
		{
			return m_Exit;
		}

		public override void Accept()
		{
			Ability ability = m_Player.FindAbility(ActionRadar.TYPE_ID);
			// The target is drawn at accept time, so each attempt may pick a different
			// compartment.
			ShipCompartment sc = m_Game.GetOpponentForPlayer(m_Player.playerId).GetRandomIntactCompartment();
			ActionRadar action = new ActionRadar(m_Player.playerId, ability, sc.GetGridCoord());

			EActionErrorCode result = m_Game.ExecuteAction(action);
			if (result == EActionErrorCode.NoError)
			{
				AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("AbilityUsed")
					.AddParameter("Type", "Radar")
					.AddParameter("Commander", m_Player.commanderId));
				Exit();
			}
		}

		public override bool IsAcceptAvailable()
		{
			return !m_Exit;
		}

		public override bool IsCancelAvailable()
		{
			return true;
		}

		public override void Cancel()
		{
			Exit();
		}

		public override void Exit()
		{
			// Clearing the list after deactivation means a repeated Exit has nothing left to
			// deactivate.
			for(int i = 0; i < m_HighlightedCells.Count; ++i)
			{
				m_HighlightedCells[i].Deactivate();
			}
			m_HighlightedCells.Clear();

			m_Exit = true;
		}

		public override string GetInstructions()
		{
			return "Radar: Will reveal a random ship piece of your opponent";
		}
	}
} // namespace Battleship.GameLogic.Player.States
