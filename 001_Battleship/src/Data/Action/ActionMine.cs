/*
 * Places a mine on one of the acting player's own cells as an undoable action. BuildRules requires
 * the target cell to be unattacked and empty, plus turn, energy and fleet-ability checks and,
 * outside replays, the usage limit. Do deducts the cost, sets the cell to MINE and queues a
 * FeedbackMinePlaced with the energy held before payment and the cost. Undo sets the cell back to
 * UNATTACKED and refunds the cost.
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionMine : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "MN";

		[SerializeField]
		public Coord m_TargetCoord;

		[SerializeField]
		public Ability m_Ability = null;


		public ActionMine () : base() {}
		public ActionMine(String pid, Ability ability, Coord target) : base(TYPE_ID, pid)
		{
			m_Ability = ability;
			m_TargetCoord = target;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionMine>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionMine);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			return new ActionMine(pid, (Ability)args[0], (Coord)args[1]);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule( new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule( new MustBePlayersTurnRule()));
			m_Rules.Add(new GameRule( new OwnCellMustBeUnattackedRule(), m_TargetCoord));
			m_Rules.Add(new GameRule( new OwnCellMustBeEmptyRule(), m_TargetCoord));
			m_Rules.Add(new GameRule( new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
			m_Rules.Add(new GameRule( new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
			if (game.GameModifiers.IsReplay == false) m_Rules.Add(new GameRule( new AbilityUsageLimitNotReachedRule(), m_Ability.id));
		}

		public override void Do(Game game, bool triggerChainedActions)
		{
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				GamePlayer player = game.GetPlayerById(playerId);
				// Captured before the deduction so the feedback gets the pre-payment value: with 5
				// energy and a cost of 2 it receives 5 and 2, while the player is left with 3.
				int currentEnergy = player.Energy;
				int mineCost = player.GetCostForAbility(m_Ability);
				player.Energy -= mineCost;

				// place Mine
				Cell cellObj = game.GetPlayerById(playerId).grid[m_TargetCoord];
				cellObj.state = Cell.State.MINE;

				FeedbackController.Instance.Append(new FeedbackMinePlaced(game, this, currentEnergy, mineCost));
				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			Cell cellObj = game.GetPlayerById(playerId).grid[m_TargetCoord];
			// UNATTACKED is restored because the rules allowed a mine only on a cell that passed
			// the unattacked and empty checks.
			cellObj.state = Cell.State.UNATTACKED;

			GamePlayer player = game.GetPlayerById(playerId);
			player.Energy += player.GetCostForAbility(m_Ability);
			
			base.Undo(game);
		}

		override public String ToString()
		{
			// Unlike the other actions, the description comes from the translation table under
			// this key.
			return Utils.GetTranslation("Battle/EnemyFeedback/Mine", false);
		}
	}
}
