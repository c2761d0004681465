/*
 * Marks the game as over and records the winner as a replayable, JSON-serialisable action. Do runs
 * CanDo against the rules from BuildRules. Only on NoError does it set the game's ended flag and
 * winner id, queue a FeedbackEndGame and hand on to GameAction.Do; otherwise it logs the error
 * code and changes nothing. Undo clears the flag and the winner before GameAction.Undo. The three
 * public statics are the members ActionFactory.RegisterType binds by reflection.
 */
using UnityEngine;
using System;

using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
	[Serializable]
	public class ActionEndGame : GameAction
	{
		[NonSerialized]
		public static String TYPE_ID = "EG";

		[SerializeField]
		public String m_WinnerPlayerId;

		public ActionEndGame() : base() {}
		public ActionEndGame(String pid, String winnerPlayerId) : base(TYPE_ID, pid)
		{
			m_WinnerPlayerId = winnerPlayerId;
		}

		public static GameAction DeserialiseJson(String json)
		{
			return JsonUtility.FromJson<ActionEndGame>(json);
		}

		public static String SerialiseJson(GameAction action)
		{
			return JsonUtility.ToJson(action as ActionEndGame);
		}

		public static GameAction CreateInstance(String pid, params System.Object[] args)
		{
			// args[0] must be the winner's player id as a string; it is cast directly, so a
			// missing or non-string argument throws.
			return new ActionEndGame(pid, (String)args[0]);
		}

		public override void BuildRules(Game game)
		{
			m_Rules = new System.Collections.Generic.List<GameRule>();
			m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
			m_Rules.Add(new GameRule(new LimitedTimesPerTurnRule(), 1));
		}

		public override void Do(Game game, bool triggerChainedActions)
		{
			EActionErrorCode error = CanDo(game);
			FENLEREN.Debugging.M.Log("ActionEndGame", "Do ActionEndGame " + error);

			if (error == EActionErrorCode.NoError)
			{
				// Setup the endGame state so that any rules after will fail
				game.m_Ended = true;
				game.winnerId = m_WinnerPlayerId;

				FeedbackController.Instance.Append(new FeedbackEndGame(game, this));

				base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), error.ToString());
			}
		}

		public override void Undo(Game game)
		{
			// We can no longer end the game now. So just overrule all the "HasNotEnded" rules
			game.m_Ended = false;
			// The winner is reset to an empty string rather than to any earlier value.
			game.winnerId = String.Empty;

			base.Undo(game);
		}

		override public String ToString()
		{
			return "ended the game";
		}
	}
}
