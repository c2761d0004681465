/*
 * Deducts a fixed amount of energy from the acting player and records a reason. The only rule
 * added is that the game has not ended, so Do subtracts m_Energy without any turn or balance
 * check. Undo adds the same amount back.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionSpendEnergy : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "SE";

        [UnityEngine.SerializeField]
        public int m_Energy;
        /// <summary>
        /// Defaults to empty, so ToString on an instance built by the parameterless constructor
        /// ends with "Reason: ".
        /// </summary>
        [UnityEngine.SerializeField]
        public string m_Reason = string.Empty;

        public ActionSpendEnergy()
        {
        }

        public ActionSpendEnergy(string pid, int energy, string reason)
            : base(TYPE_ID, pid)
        {
            m_Energy = energy;
            m_Reason = reason;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionSpendEnergy>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionSpendEnergy);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            // args[0] must be a boxed int and args[1] a string; a boxed long or other numeric type
            // throws on the (int) unbox.
            return new ActionSpendEnergy(pid, (int)args[0], (string)args[1]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode res = CanDo(game);

            if (res == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                // A negative m_Energy raises energy instead; Undo applies the exact opposite
                // change.
                player.Energy -= m_Energy;
                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), res.ToString());
            }
        }

        public override void Undo(Game game)
        {
            GamePlayer player = game.GetPlayerById(playerId);
            player.Energy += m_Energy;
            base.Undo(game);
        }

        public override string ToString()
        {
            // Plain English text built by concatenation, not a translated string.
            return "spent " + m_Energy + " energy. Reason: " + m_Reason;
        }
    }
}
