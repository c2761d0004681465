/*
 * Confirmation-only state for the jammer ability: there is nothing to aim, so Update only reports
 * whether Exit has run. Accept looks up the ability and executes a jammer action for this player;
 * only on success does it log an analytics event and exit. Cancel exits without acting.
 */
using System;
using Battleship.Data;
using Battleship.Data.Action;
using Battleship.View.Grid;
using FENLEREN.Analytics;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.GameLogic.Player.States
{
	public class HJammerState : PlayerState
	{
		public HJammerState (Game game, GamePlayer player) : base (game, player)
		{
		}

		bool m_Exit = false;

		public override void Enter ()
		{
			base.Enter ();

			m_Exit = false;
		}

		public override bool Update ()
		{
			return m_Exit;
		}

		public override void Accept ()
		{
			Ability ability = m_Player.FindAbility (Battleship.Data.Action.ActionJammer.TYPE_ID);
			ActionJammer action = new ActionJammer (m_Player.playerId, ability);

			EActionErrorCode result = m_Game.ExecuteAction (action);
			if (result == EActionErrorCode.NoError) {
				AnalyticsSystem.Instance.LogEvent (new AnalyticsEvent ("AbilityUsed")
					.AddParameter ("Type", "Jammer")
					.AddParameter ("Commander", m_Player.commanderId));
				Exit ();
			}
		}

		public override bool IsAcceptAvailable ()
		{
			// Accept stays offered until Exit, so a failed action can be tried again.
			return !m_Exit;
		}

		public override bool IsCancelAvailable ()
		{
			return true;
		}

		public override void Cancel ()
		{
			Exit ();
		}

		public override void Exit ()
		{
			m_Exit = true;
		}

		public override string GetInstructions ()
		{
			return "Jammer: Will block all your opponent's abilities for one turn";
		}
	}
} // namespace Battleship.GameLogic.Player.States
