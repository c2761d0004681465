/*
 * A serialisable mine action: the mine's owner, who is the opponent of playerId, strikes cells of
 * playerId's own grid. ActionUtils.AttackCell creates it when a mine explodes and calls
 * GenerateLocations before chaining it. The random cells are fixed at that point, so every later
 * Do of the action strikes the same cells. Do records each cell's prior state, attacks through
 * AttackCell with the owner as attacker, and counts one successful mine for the owner. Undo
 * reverts the changed cells. No energy is spent or refunded, and the only rule is that the game
 * has not ended.
 */
using System;
using System.Collections.Generic;
using Battleship.Data.Logic;
using Battleship.GameLogic.Rules;
using UnityEngine;

namespace Battleship.Data.Action
{
    /// <summary>
    /// Chained by ActionUtils.AttackCell when playerId's attack explodes the opponent's mine: the
    /// mine's owner strikes random cells of playerId's own grid, as many as the accuracy of the
    /// owner's mine ability.
    /// </summary>
    [Serializable]
    public class ActionTriggerMine : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "TM";

        /// <summary>
        /// Strikes when the owner's mine ability cannot be found.
        /// </summary>
        public static int NumAttacks = 2;

        [SerializeField]
        public Coord m_MineCoord;           // On the opponent's grid.
        [SerializeField]
        public Coord[] m_Locations;         // On playerId's own grid.
        [SerializeField]
        public Cell.State[] m_PreviousCellStates;

        public ActionTriggerMine()
        {
        }

        public ActionTriggerMine(string pid, Coord mineCoord)
            : base(TYPE_ID, pid)
        {
            m_MineCoord = mineCoord;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return JsonUtility.FromJson<ActionTriggerMine>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return JsonUtility.ToJson(action as ActionTriggerMine);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            return new ActionTriggerMine(pid, (Coord)args[0]);
        }

        /// <summary>
        /// Draws the struck cells once, so that the chain sent to a remote opponent carries them.
        /// </summary>
        public void GenerateLocations(Game game)
        {
            Ability mine = game.GetOpponentForPlayer(playerId).FindAbility(ActionMine.TYPE_ID);
            // Example: an owner whose mine ability has accuracy 3 gets 3 cells. An owner without
            // the ability gets NumAttacks, which is 2 by default.
            int num = (mine != null) ? mine.accuracy : NumAttacks;
            List<Cell> cells = GridLogic.GetRandomShootableCells(game.GetPlayerById(playerId).grid, false, num, null);
            // The array is sized by the number of cells returned, not by num.
            m_Locations = new Coord[cells.Count];
            for (int i = 0; i < cells.Count; i++)
            {
                m_Locations[i] = cells[i].id;
            }
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode code = CanDo(game);

            if (code == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer owner = game.GetOpponentForPlayer(playerId);
                int playerEnergy = player.Energy;

                // Do requires m_Locations to be set already, either by GenerateLocations or by
                // deserialisation. The previous states are recorded here rather than when the
                // cells are drawn.
                m_PreviousCellStates = new Cell.State[m_Locations.Length];
                for (int i = 0; i < m_Locations.Length; i++)
                {
                    m_PreviousCellStates[i] = player.grid[m_Locations[i]].state;
                    // Passing the owner's id makes AttackCell attack the owner's opponent, which
                    // is playerId's grid, and the shots count in the owner's stats. With
                    // triggerChainedActions set, the consequences chain onto this action: energy
                    // for playerId on each hit, ships the owner destroys, the owner winning, or a
                    // further mine striking back at the owner.
                    ActionUtils.AttackCell(game, this, owner.playerId, m_Locations[i], triggerChainedActions, GamePlayer.EState.Mine);
                }
                // Counted once per trigger, however many of the cells were hit.
                owner.missionStats.IncrementMineSuccessful();

                // The energy is only read here, because a triggered mine costs playerId nothing.
                FeedbackController.Instance.Append(new FeedbackTriggerMine(game, this, playerEnergy));

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), code.ToString());
            }
        }

        public override void Undo(Game game)
        {
            // Undo works on playerId's own grid, the same grid Do struck.
            Grid grid = game.GetPlayerById(playerId).grid;
            for (int i = 0; i < m_Locations.Length; i++)
            {
                if (grid[m_Locations[i]].state != m_PreviousCellStates[i])
                {
                    grid[m_Locations[i]].UndoAttack();
                }
            }

            base.Undo(game);
        }

        public override string ToString()
        {
            return "triggered a mine";
        }
    }
}
