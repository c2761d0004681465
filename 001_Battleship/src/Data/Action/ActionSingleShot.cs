/*
 * Fires one normal shot at an opponent cell. BuildRules checks the game state, the turn and that
 * the cell is attackable. Outside replays it also adds a once-per-turn rule, swapped for a
 * once-per-turn-or-previous-was-hit rule when chained shots are enabled. Do records the cell's
 * prior state and attacks through ActionUtils.AttackCell. On a HIT it counts the single shots
 * already in this turn's history to update the player's longest chain, the user's best-streak stat
 * and a streak achievement. Undo only reverses the attack; no energy is involved.
 */
using System;
using System.Collections.Generic;
using Battleship.Data.Logic;
using Battleship.GameLogic.Rules;

namespace Battleship.Data.Action
{
    [Serializable]
    public class ActionSingleShot : GameAction
    {
        [NonSerialized]
        public static string TYPE_ID = "SS";

        [UnityEngine.SerializeField]
        public Coord m_TargetCoord;
        [UnityEngine.SerializeField]
        public Cell.State m_PreviousCellState;

        public ActionSingleShot()
        {
        }

        public ActionSingleShot(string pid, Coord target)
            : base(TYPE_ID, pid)
        {
            m_TargetCoord = target;
        }

        public static GameAction DeserialiseJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<ActionSingleShot>(json);
        }

        public static string SerialiseJson(GameAction action)
        {
            return UnityEngine.JsonUtility.ToJson(action as ActionSingleShot);
        }

        public static GameAction CreateInstance(string pid, params object[] args)
        {
            return new ActionSingleShot(pid, (Coord)args[0]);
        }

        public override void BuildRules(Game game)
        {
            m_Rules = new List<GameRule>();
            m_Rules.Add(new GameRule(new GameHasNotEndedRule()));
            m_Rules.Add(new GameRule(new MustBePlayersTurnRule()));
            m_Rules.Add(new GameRule(new OpponentsCellMustBeAttackableRule(), m_TargetCoord));

            if (!game.GameModifiers.IsReplay)
            {
                // Both variants take 1 as their limit; the chained variant is chosen only when
                // ChainedShotsEnabled is true.
                if (game.GameModifiers.ChainedShotsEnabled)
                {
                    m_Rules.Add(new GameRule(new LimitedTimesPerTurnOrPreviousWasHitRule(), 1));
                }
                else
                {
                    m_Rules.Add(new GameRule(new LimitedTimesPerTurnRule(), 1));
                }
            }
        }

        public override void Do(Game game, bool triggerChainedActions)
        {
            EActionErrorCode res = CanDo(game);

            if (res == EActionErrorCode.NoError)
            {
                GamePlayer player = game.GetPlayerById(playerId);
                GamePlayer opponent = game.GetOpponentForPlayer(playerId);
                int opponentEnergy = opponent.Energy;
                m_PreviousCellState = game.GetOpponentForPlayer(playerId).grid[m_TargetCoord].state;

                if (ActionUtils.AttackCell(game, this, playerId, m_TargetCoord, triggerChainedActions, GamePlayer.EState.SingleShot) == Cell.State.HIT)
                {
                    // Stats are null for players without a User, which skips the user stat and
                    // achievement below but not the in-game LongestChain.
                    UserStats stats = (player.User != null) ? player.User.GetStats(game.GameModifiers.GameMode) : null;
                    // When the history has no entry for the current turn, a fresh empty GameTurn
                    // is used, so the chain length falls back to 1.
                    GameTurn gameTurn = game.history.GetGameTurn(game.currentTurn) ?? new GameTurn(game.currentTurn);

                    if (gameTurn != null)
                    {
                        // Starts at 1 for this shot and adds one per earlier SS action in the
                        // turn; "SS" is this class's TYPE_ID, so two earlier shots give a chain of
                        // 3.
                        int chainLength = 1;

                        for (int i = 0; i < gameTurn.actions.Count; i++)
                        {
                            if (gameTurn.actions[i].type == "SS")
                            {
                                chainLength++;
                            }
                        }

                        // Only a new personal best updates stats, so the streak achievement at 4
                        // is checked only when the record is beaten and a user is attached.
                        if (chainLength > player.PlayerStats.LongestChain)
                        {
                            player.PlayerStats.LongestChain = chainLength;

                            if (stats != null)
                            {
                                stats.SetIfHigher(player.commanderId, UserStats.EUserStat.BestHitStreak, chainLength);

                                if (chainLength >= 4)
                                {
                                    FENLEREN.Singleton<BattleshipAchievements>.Instance.SetAchieved(BattleshipAchievements.EAchievements.ACH_STREAK_4);
                                }
                            }
                        }
                    }
                }

                FeedbackController.Instance.Append(new FeedbackSingleShot(game, this, opponentEnergy));

                base.Do(game, triggerChainedActions);
            }
            else
            {
                FENLEREN.Debugging.M.LogErrorF("Action", "Action '{0}' could not be executed. Error code: '{1}'", GetType().ToString(), res.ToString());
            }
        }

        public override void Undo(Game game)
        {
            Cell cell = game.GetOpponentForPlayer(playerId).grid[m_TargetCoord];
            cell.UndoAttack();

            base.Undo(game);
        }

        public override string ToString()
        {
            return Utils.GetTranslation("Battle/EnemyFeedback/Shot", false);
        }
    }
}
