/*
 * Fires a guided attack at several cells of the opponent's grid for the ability's energy cost.
 * BuildRules adds one attackability rule per target and a check of the target array against the
 * ability's accuracy. It also adds energy and fleet rules, plus the usage-limit rule outside
 * replays. Do pays the cost first, then attacks each target through ActionUtils.AttackCell tagged
 * with GuidedProjectiles, then calls GameAction.Do. Undo undoes the attack on each target cell and
 * refunds the cost as recomputed at that time.
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionGuidedProjectiles : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "GP";

		[SerializeField]
		public Coord[] m_TargetCoords;

		[SerializeField]
		public Ability m_Ability = null;

		public ActionGuidedProjectiles() : base() {}
		public ActionGuidedProjectiles(String pid, Ability ability, Coord[] targets) : base(TYPE_ID, pid)
		{
			m_Ability = ability;
			m_TargetCoords = targets;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionGuidedProjectiles>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionGuidedProjectiles);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			// Argument order is the ability, then the target coordinate array.
			return new ActionGuidedProjectiles(pid, (Ability)args[0], (Coord[])args[1]);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule( new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule( new MustBePlayersTurnRule()));

			Grid opponentGrid = game.GetOpponentForPlayer(playerId).grid;
			for (int i = 0; i < m_TargetCoords.Length; i++)
			{
				m_Rules.Add(new GameRule( new OpponentsCellMustBeAttackableRule(), m_TargetCoords[i]));
			}
			
			// The whole target array is checked against the ability's accuracy value.
			m_Rules.Add(new GameRule( new CoordLimitMatchedRule(), m_TargetCoords, m_Ability.accuracy));

			// The cost is read from GetCostForAbility when the rules are built; Do and Undo call
			// it again for the actual deduction and refund.
			m_Rules.Add(new GameRule( new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
			m_Rules.Add(new GameRule( new PlayerFleetMustHaveAbilityRule(), m_Ability.id));
			// Replays skip the usage-limit rule.
			if (game.GameModifiers.IsReplay == false) m_Rules.Add(new GameRule( new AbilityUsageLimitNotReachedRule(), m_Ability.id));
		}

		public override void Do(Game game, bool triggerChainedActions)
		{			
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				GamePlayer player = game.GetPlayerById(playerId);
				player.Energy -= player.GetCostForAbility(m_Ability);

				// attack target cells
				for (int i = 0; i < m_TargetCoords.Length; i++)
				{
					// Each target is attacked in array order with the same action, flag and
					// GuidedProjectiles state.
					ActionUtils.AttackCell(game, this, playerId, m_TargetCoords[i], triggerChainedActions, GamePlayer.EState.GuidedProjectiles);
				}

				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			for (int i = 0; i < m_TargetCoords.Length; i++)
			{
				Cell cell = game.GetOpponentForPlayer(playerId).grid[m_TargetCoords[i]];
				cell.UndoAttack();
			}
			
			GamePlayer player = game.GetPlayerById(playerId);
			player.Energy += player.GetCostForAbility(m_Ability);

			base.Undo(game);
		}

		override public String ToString()
		{
			return "fired guided projectiles";
		}
	}
}
