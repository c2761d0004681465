/*
 * Adds a fixed amount of energy to one player, identified by playerId rather than by whose turn it
 * is, as an undoable action. Do raises that player's Energy by m_Energy after CanDo passes, and
 * Undo lowers it by the same amount. A player at 3 given 2 goes to 5 and back to 3.
 */
using System;
using UnityEngine;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionGiveEnergy : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "GE";

		/// <summary>
		/// The reason is stored and shown by ToString only; Do and Undo do not branch on it.
		/// </summary>
		public enum EReason
		{
			TurnStarted,
			HitIncurred,
			Cheat,
			None
		}

		[SerializeField]
		public int m_Energy;

		[SerializeField]
		public EReason m_Reason = EReason.None;

		public ActionGiveEnergy() : base() {}
		public ActionGiveEnergy(String pid, int energy, EReason reason) : base(TYPE_ID, pid)
		{
			m_Energy = energy;
			m_Reason = reason;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionGiveEnergy>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionGiveEnergy);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			// args[0] must be a boxed int and args[1] a boxed EReason; unboxing any other type
			// throws InvalidCastException.
			return new ActionGiveEnergy(pid, (int)args[0], (EReason)args[1]);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
		}

		public override void Do(Game game, bool triggerChainedActions)
		{
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				FENLEREN.Debugging.M.LogWarning("Action", "Giving energy");
				game.GetPlayerById(playerId).Energy += m_Energy;

				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			game.GetPlayerById(playerId).Energy -= m_Energy;
			base.Undo(game);
		}

		override public String ToString()
		{
			return "been given " + m_Energy + " energy. Reason: " + m_Reason.ToString();
		}
	}
}
