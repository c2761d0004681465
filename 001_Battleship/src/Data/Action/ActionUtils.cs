using Battleship.Data.Logic;

namespace Battleship.Data.Action
{
    public static class ActionUtils
    {
        /// <summary>
        /// playerId attacks one cell of the opponent's grid and the cell's new state is returned.
        /// The attack is counted in both players' stats. When triggerChainedActions is set, its
        /// consequences are chained to the action, to run in the action's base.Do (and to travel in
        /// its chain to a remote opponent): the energy the defender earns for each hit, a sunk ship,
        /// the end of the game, a triggered mine. A cell that can no longer be attacked is left
        /// alone.
        /// </summary>
        public static Cell.State AttackCell(Game game, GameAction action, string playerId, Coord target, bool triggerChainedActions, GamePlayer.EState source)
        {
            GamePlayer attacker = game.GetPlayerById(playerId);
            GamePlayer defender = game.GetOpponentForPlayer(playerId);
            Cell cell = defender.grid[target];

            if (!cell.IsAttackable(false, true))
            {
                return cell.state;
            }

            Cell.State state = cell.Attack();

            attacker.PlayerStats.Shots++;
            UserStats stats = (attacker.User != null) ? attacker.User.GetStats(game.GameModifiers.GameMode) : null;
            if (state == Cell.State.HIT)
            {
                attacker.PlayerStats.Hits++;
                if (stats != null) { stats.Increment(attacker.commanderId, UserStats.EUserStat.TotalHits); }
            }
            else if (state == Cell.State.MISS)
            {
                attacker.PlayerStats.Misses++;
                if (stats != null) { stats.Increment(attacker.commanderId, UserStats.EUserStat.TotalMisses); }
            }

            attacker.missionStats.HitCell(game.currentTurn, cell, source);
            defender.missionStats.OwnCellHit(game.currentTurn, cell, source);

            bool destroyed = state == Cell.State.HIT && GridLogic.IsShipDestroyed(cell.ship);
            if (destroyed && stats != null)
            {
                stats.Increment(attacker.commanderId, UserStats.EUserStat.TotalShipsDestroyed);
                BattleshipAchievements.Instance.IncrementProgress(BattleshipAchievements.EAchievementStats.STAT_SHIPS_DESTROYED);
            }

            if (triggerChainedActions)
            {
                if (state == Cell.State.HIT)
                {
                    action.AddChainedAction(new ActionGiveEnergy(defender.playerId, 1, ActionGiveEnergy.EReason.HitIncurred));
                }
                if (destroyed)
                {
                    action.AddChainedAction(new ActionDestroyShip(playerId, cell.ship));
                    if (defender.grid.AllShipsDestroyed())
                    {
                        action.AddChainedAction(new ActionEndGame(playerId, playerId));
                    }
                }
                if (state == Cell.State.EXPLODED_MINE)
                {
                    ActionTriggerMine triggerMine = new ActionTriggerMine(playerId, target);
                    triggerMine.GenerateLocations(game);
                    action.AddChainedAction(triggerMine);
                }
            }
            return state;
        }

        public static void GiveEnergy(Game game, string playerId, int amount, ActionGiveEnergy.EReason reason, bool triggerChainedActions, bool notifySelf)
        {
            game.ExecuteAction(new ActionGiveEnergy(playerId, amount, reason), triggerChainedActions, notifySelf);
        }
    }
}
