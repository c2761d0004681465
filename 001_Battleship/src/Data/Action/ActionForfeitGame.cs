/*
 * Records that a player forfeits the game. Do makes no game state change of its own: once CanDo
 * passes it only hands on to GameAction.Do, and otherwise it logs the error code. Undo likewise
 * just calls GameAction.Undo. The public statics are what ActionFactory binds by reflection.
 */
using System;
using UnityEngine;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionForfeitGame : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "FG";

		public ActionForfeitGame() : base() {}
		public ActionForfeitGame(String pid) : base(TYPE_ID, pid) {}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionForfeitGame>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionForfeitGame);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			// Any extra arguments are ignored.
			return new ActionForfeitGame(pid);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			// This is the only rule added; there is no MustBePlayersTurnRule, so these rules do
			// not tie it to whose turn it is.
			m_Rules.Add(new GameRule( new GameHasNotEndedRule()));
		}

		public override void Do(Game game, bool triggerChainedActions)
		{
			EActionErrorCode error = CanDo(game);

			if (error == EActionErrorCode.NoError)
			{
				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}


		public override void Undo(Game game)
		{
			base.Undo(game);
		}

		override public String ToString()
		{
			return "forfeited the game";
		}
	}
}
