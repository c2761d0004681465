/*
 * Spends the jammer ability's energy cost as an undoable action. BuildRules requires an unended
 * game, the player's turn, enough energy for the cost and the ability in the player's fleet, plus
 * the usage limit outside replays. Do deducts the cost and hands on to GameAction.Do without
 * touching any grid. Undo refunds the cost recomputed by GetCostForAbility before GameAction.Undo.
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionJammer : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "JM";

		[SerializeField]
		public Ability m_Ability = null;

		public ActionJammer() : base() {}
		public ActionJammer(String pid, Ability ability) : base(TYPE_ID, pid)
		{
			m_Ability = ability;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionJammer>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionJammer);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			// args[0] must be the Ability; any other type throws on the cast.
			return new ActionJammer(pid, (Ability)args[0]);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule( new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule( new MustBePlayersTurnRule()));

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
				// With 4 energy and a cost of 3 the player is left with 1; Undo adds the 3 back.
				player.Energy -= player.GetCostForAbility(m_Ability);
				
				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			GamePlayer player = game.GetPlayerById(playerId);
			player.Energy += player.GetCostForAbility(m_Ability);

			base.Undo(game);
		}

		override public String ToString()
		{
			return "used the jammer";
		}
	}
}
