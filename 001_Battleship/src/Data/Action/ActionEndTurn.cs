/*
 * Ends the current player's turn as an undoable action. After CanDo passes, Do calls OnEndTurn on
 * the current player's logic, runs GameAction.Do and switches turns with EndTurn(false). It then
 * grants TurnEnergyReward to whoever is current after the switch and, outside replays, starts that
 * player's turn. Undo works in reverse: it removes the reward from the current player before
 * calling EndTurn(true).
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionEndTurn : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "ET";

		/// <summary>
		/// Energy granted to the player who is current after the switch; for example, 3 energy
		/// becomes 5.
		/// </summary>
		public static int TurnEnergyReward = 2;

		public ActionEndTurn() : base() {}
		public ActionEndTurn(String pid) : base(TYPE_ID, pid) {}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionEndTurn>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionEndTurn);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			return new ActionEndTurn(pid);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
			// In replays the LimitedTimesPerTurnRule is left out, so only the first two rules
			// apply.
			if (game.GameModifiers.IsReplay == false)
			{
				m_Rules.Add(new GameRule(new LimitedTimesPerTurnRule(), 1));
			}
		}

		public override void Do(Game game, bool triggerChainedActions)
		{
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				game.GetCurrentPlayer().Logic.OnEndTurn();

				base.Do(game, triggerChainedActions);

				game.EndTurn(false);

				game.GetCurrentPlayer().Energy += TurnEnergyReward;

				if (game.GameModifiers.IsReplay == false)
				{
					game.GetCurrentPlayer().Logic.StartTurn();
				}
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			// This runs before EndTurn(true) because the reward went to the player who was current
			// after Do's switch.
			game.GetCurrentPlayer().Energy -= TurnEnergyReward;

			game.EndTurn(true);

			base.Undo(game);
		}

		override public String ToString()
		{
			return "ended the turn";
		}
	}
}
