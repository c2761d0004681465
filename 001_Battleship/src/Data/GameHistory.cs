/*
 * Keeps the match's action log as a list of turns, each holding the actions registered under that
 * turn number. Turns are found by linear search and created the first time an action is registered
 * for them. After deserialization, Resolve links every stored action to the game.
 */
using System.Collections.Generic;
using Battleship.Data.Action;

namespace Battleship.Data
{
    [System.Serializable]
    public class GameTurn
    {
        [UnityEngine.SerializeField]
        public int turn;
        [UnityEngine.SerializeField]
        public List<GameAction> actions;
        /// <summary>
        /// Leaves actions null; GameHistory.Resolve skips such turns.
        /// </summary>
        public GameTurn() { }
        public GameTurn(int turn)
        {
            this.turn = turn;
            actions = new List<GameAction>();
        }
    }

    [System.Serializable]
    public class GameHistory
    {
        public List<GameTurn> History = new List<GameTurn>();
        public GameHistory()
        {

        }

        public void UnregisterAction(int turn, GameAction action)
        {
            GameTurn gameTurn = GetGameTurn(turn);

            // An unknown turn number is ignored.
            if (gameTurn != null)
                gameTurn.actions.Remove(action);
        }

        public void RegisterAction(int turn, GameAction action)
        {
            GameTurn gameTurn = GetGameTurn(turn);

            if (gameTurn == null)
            {
                gameTurn = new GameTurn(turn);
                History.Add(gameTurn);
            }

            // An action already in the list, as List.Contains judges it, is not added twice.
            if (!gameTurn.actions.Contains(action))
                gameTurn.actions.Add(action);
        }

        public GameTurn GetGameTurn(int turn)
        {
            for (int i = 0; i < History.Count; i++)
            {
                if (History[i].turn == turn)
                {
                    return History[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts recorded turns, not the highest turn number: with only turns 1 and 3 recorded it
        /// returns 2.
        /// </summary>
        public int GetNumTurns()
        {
            return History.Count;
        }

        public void Resolve(Game game)
        {
            for (int i = 0; i < History.Count; i++)
            {
                if (History[i].actions != null)
                {
                    for (int j = 0; j < History[i].actions.Count; j++)
                    {
                        History[i].actions[j].Resolve(game);
                    }
                }
            }
        }
    }
}
