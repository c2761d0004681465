/*
 * Places a radar on one opponent cell. BuildRules requires the opponent's cell at m_TargetCoord to
 * hold an intact ship compartment and be unattacked, and adds turn, energy, fleet and usage
 * checks. Do then spends the ability cost and sets that compartment's state to RADAR. Undo sets
 * the compartment back to INTACT and refunds the cost, which it recomputes from GetCostForAbility
 * at undo time. Ability and target are serialised with JsonUtility, so a deserialised copy targets
 * the same cell.
 */
using System;
using System.Collections.Generic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionRadar : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "RD";

        [UnityEngine.SerializeField]
        public Ability m_Ability;
        [UnityEngine.SerializeField]
        public Coord m_TargetCoord;

        public ActionRadar()
        {
        }

        public ActionRadar(string pid, Ability ability, Coord target)
            : base(TYPE_ID, pid)
        {
            m_Ability = ability;
            m_TargetCoord = target;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionRadar>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionRadar);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            // args[0] must be an Ability and args[1] a Coord; a wrong type throws
            // InvalidCastException and a missing one IndexOutOfRangeException.
            return new ActionRadar(pid, (Ability)args[0], (Coord)args[1]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));

            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));

            Grid opponentsGrid = game.GetOpponentForPlayer(playerId).grid;
            // The grid is passed explicitly so the intact-compartment check runs on the opponent's
            // grid, the same one Do changes.
            m_Rules.Add(new GameRule(new CellMustHaveIntactShipCompartmentRule(), m_TargetCoord, opponentsGrid));
            m_Rules.Add(new GameRule(new OpponentsCellMustBeUnattackedRule(), m_TargetCoord));
            m_Rules.Add(new GameRule(new PlayerMustHaveEnergyRule(), game.GetPlayerById(playerId).GetCostForAbility(m_Ability)));
            m_Rules.Add(new GameRule(new PlayerFleetMustHaveAbilityRule(), m_Ability.id));

            // Replays leave out the usage-limit rule only; the other rules still apply.
            if (!game.GameModifiers.IsReplay)
            {
                m_Rules.Add(new GameRule(new AbilityUsageLimitNotReachedRule(), m_Ability.id));
            }
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode res = CanDo(game);

            if (res == EActionErrorCode.NoError)
            {
                // Spend energy
                GamePlayer player = game.GetPlayerById(playerId);
                player.Energy -= player.GetCostForAbility(m_Ability);

                Grid opponentGrid = game.GetOpponentForPlayer(playerId).grid;
                Cell cell = opponentGrid[m_TargetCoord];
                // Only the compartment's state changes here; the cell's own state is not touched.
                ShipCompartment shipCompartment = cell.GetShipCompartment();
                shipCompartment.state = ShipCompartment.State.RADAR;

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), res.ToString());
            }
        }

        public override void Undo(Game game)
        {
            Grid opponentGrid = game.GetOpponentForPlayer(playerId).grid;
            Cell cell = opponentGrid[m_TargetCoord];
            ShipCompartment oldShipCompartment = cell.GetShipCompartment();
            // Always INTACT, since BuildRules required an intact compartment before Do could mark
            // it.
            oldShipCompartment.state = ShipCompartment.State.INTACT;

            GamePlayer player = game.GetPlayerById(playerId);
            player.Energy += player.GetCostForAbility(m_Ability);

            base.Undo(game);
        }

        /// <summary>
        /// Fixed English text, unlike the translated strings other actions return.
        /// </summary>
        public override string ToString()
        {
            return "placed a radar";
        }
    }
}
