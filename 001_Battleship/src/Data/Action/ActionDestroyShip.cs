/*
 * Records the destruction of an opponent's ship as a separate action. The ship is held as its
 * index in the opponent's fleet, so only that integer is serialised. BuildRules checks that the
 * game is still running and that every compartment of that ship is hit. Do then appends the
 * destruction feedback and increases the acting player's count of destroyed ships.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;
using UnityEngine;
using FENLEREN.Analytics;

namespace Battleship.Data.Action
{
    // Action that should only be invoked by other, parent actions. This will never be invoked directly by the client.
    [System.Serializable]
    public class ActionDestroyShip : GameAction
    {
        [System.NonSerialized]
        static public new string TYPE_ID = "DS";

        [SerializeField]
        public int shipFleetIndex;


        public ActionDestroyShip()
        {
        }

        /// <summary>
        /// Only the fleet index of s is kept; the Ship object itself is not stored.
        /// </summary>
        public ActionDestroyShip(string pid, Ship s)
            : base(TYPE_ID, pid)
        {
            shipFleetIndex = s.fleetIndex;
        }

        // Serialising and deserialising.
        static public new GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionDestroyShip>(json);
        }

        static public new string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionDestroyShip);
        }

        // Static constructor.
        static public new GameAction CreateInstance(string pid, params object[] args)
        {
            // args[0] must be a Ship; any further entries are ignored.
            return new ActionDestroyShip(pid, (Ship)args[0]);
        }

        /// <summary>
        /// Only two checks apply; this action has no turn, energy or ability rules.
        /// </summary>
        public override void BuildRules(Game game) 
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));

            // Ensure all ship compartments have been attacked.
            GamePlayer opponent = game.GetOpponentForPlayer(playerId);
            m_Rules.Add(new GameRule(new AllShipCompartmentsAreHit(), opponent.fleet[shipFleetIndex]));
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode code = base.CanDo(game);
            if(code == EActionErrorCode.NoError)
			{
                // Do a GUI feedback element for the action;
                FeedbackController.Instance.Append(new FeedbackDestroyShip(game, this));

                GamePlayer player = game.GetPlayerById(playerId);
                // The count belongs to the attacker, the player identified by playerId, not to the
                // ship's owner.
                player.PlayerStats.ShipsDestroyed++;

                base.Do(game, triggerChainedActions);
			}
			else
			{
				FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
			}
        }

        public override void Undo(Game game)
        {
            base.Undo(game);
        }

        public override string ToString()
        {
            // Fixed English text, not translated.
            return "destroyed a ship";
        }
    }
}
