/*
 * Fills an end-of-game scoreboard for the local player against their opponent, and updates that
 * player's saved stats. Show stores the game, sets the result and turn texts, and adds win and
 * accuracy counts to the user's per-mode stats when a user exists. It then adds one prefab row per
 * compared stat and passes the computed score to the mission stats. The score helpers and
 * SaveReplay read the stored game, so Show must run before either is used. SaveReplay writes the
 * whole game as type-tagged JSON and hides its button.
 */
using UnityEngine;
using System;
using Battleship.Data;
using UnityEngine.UI;
using System.IO;
using Battleship.Data.Action;
using Newtonsoft.Json;
using System.Text;
using Battleship.GameLogic.Player;
using Battleship.Missions;
using FENLEREN.Debugging;
using Battleship.UI;

namespace Battleship.Prototyping
{
    /// <summary>
    /// Helper scoreboard that shows some stats
    /// </summary>
    public class EndGameStats : MonoBehaviour
    {

        [SerializeField]
        private Text m_Result;

        [SerializeField]
        private Text m_Turns;

        [SerializeField]
        private GameObject m_GameStatPrefab;

        [SerializeField]
        private Transform m_Layout;

        /// <summary>
        /// Set only by Show; _CalculateScoreForStat and SaveReplay read it, so calling them before
        /// Show would dereference null.
        /// </summary>
        private Game m_Game;

        [SerializeField]
        private Button m_ReplayButton;

        public void Show(Game game)
        {
            m_Game = game;

            bool playerWin = false;

            // With no winner, the result text keeps whatever it had, and playerWin stays false, so
            // no win stats are counted.
            if (game.winnerId != string.Empty)
            {
                m_Result.text = game.winnerId == game.GetLocalPlayer().playerId ? "You win!" : "You have lost";

                playerWin = game.winnerId == game.GetLocalPlayer().playerId;
            }


            // Integer division of the turn counter, so a currentTurn of 15 shows 7.
            m_Turns.text = "TURNS: " + (game.currentTurn / 2);

            GamePlayer localPlayer = game.GetLocalPlayer();
            GamePlayer opponent = game.GetOpponentForPlayer(game.GetLocalPlayer().playerId);

            /*we can do stats below here*/

            UserStats stats = (localPlayer.User != null) ? localPlayer.User.GetStats(game.GameModifiers.GameMode) : null;
            // Stats are null when the local player has no User; the rows and the mission score are
            // still produced.
            if (stats != null)
            {
                // Exact type match, so a subclass of AIPlayerLogic would be counted as a
                // multiplayer game.
                if(opponent.Logic.GetType() == typeof(AIPlayerLogic))
                {
                    stats.Increment(localPlayer.commanderId, UserStats.EUserStat.LocalGamesPlayed);
                }
                else
                {
                    stats.Increment(localPlayer.commanderId, UserStats.EUserStat.MultiplayerGamesPlayed);
                }

                stats.Increment(localPlayer.commanderId, UserStats.EUserStat.GamesPlayed);
                
                if (playerWin)
                {
                    stats.Increment(localPlayer.commanderId, UserStats.EUserStat.GamesWon);
                    // Only wins update FastestGame, and it keeps the lowest halved turn count
                    // seen.
                    stats.SetIfLower(localPlayer.commanderId, UserStats.EUserStat.FastestGame, game.currentTurn / 2);

                    if (opponent.Logic.GetType() == typeof(AIPlayerLogic))
                    {
                        stats.Increment(localPlayer.commanderId, UserStats.EUserStat.LocalGamesWon);
                    }
                    else
                    {
                        stats.Increment(localPlayer.commanderId, UserStats.EUserStat.MultiplayerGamesWon);
                    }
                }
                //Put hit fraction in stat
                stats.SetIfHigher(localPlayer.commanderId, UserStats.EUserStat.BestAccuracy, localPlayer.PlayerStats.GetHitPercentage());
                // The user is saved here and again after the mission score is set further down.
                localPlayer.User.Save();
            }

            // Computed once and used for both the SCORE row and the mission score.
            int pScore = _CalculateScore(localPlayer);
            _CreateStat("Remaining ships", localPlayer.GetNumShips(), opponent.GetNumShips());
            _CreateStat("Remaining ship pieces", localPlayer.GetNumIntactCompartments(true), opponent.GetNumIntactCompartments(true));
            _CreateStat("Hit count", localPlayer.PlayerStats.Hits, opponent.PlayerStats.Hits);
            _CreateStat("Miss count", localPlayer.PlayerStats.Misses, opponent.PlayerStats.Misses);
            _CreateStat("Detect count", localPlayer.PlayerStats.Detects, opponent.PlayerStats.Detects);
            _CreateStat("Longest hit chain", localPlayer.PlayerStats.LongestChain, opponent.PlayerStats.LongestChain);
            _CreateStat("Accuracy", localPlayer.PlayerStats.GetHitPercentage().ToString()+"%" , opponent.PlayerStats.GetHitPercentage().ToString() + "%");
            _CreateStat("SCORE", pScore, _CalculateScore(opponent));
            if (stats != null)
            {
                stats.SetIfHigher(localPlayer.commanderId, UserStats.EUserStat.BestScore, _CalculateScore(localPlayer));
            }
            //Set score stat for mission
            localPlayer.missionStats.SetScore(pScore);

            //Also save end mission stats
            if (localPlayer.User != null)
            {
                localPlayer.User.Save();
            }
        }
        /// <summary>
        /// Sums the per-stat scores for the enum values 0 to 3; a value with no case adds 0.
        /// Example: a winner in 10 turns with 80% accuracy whose opponent has no ships left gets
        /// 100 + 50 + 80 + 100 = 330.
        /// </summary>
        private int _CalculateScore(GamePlayer player)
        {
            int total = 0;
            for(int i = 0, max = 4; i < max; ++i)
            {
                int stat  = _CalculateScoreForStat(player, (EScoreStat)i);
                M.LogF("EndGameStats", "player {0}: score for stat {1} is {2}", player.playerId, ((EScoreStat)i).ToString(), stat);
                total += stat;
            }

            return total;
        }

        private int _CalculateScoreForStat(GamePlayer player, EScoreStat stat)
        {
            switch (stat)
            {
                case EScoreStat.Bonus:
                    // A player who did not win, including when no winner is set, still gets 25.
                    return (m_Game.winnerId == player.playerId) ? 100 : 25;
                case EScoreStat.Turns:
                    // Only the winner earns turn points.
                    if (m_Game.winnerId != player.playerId)
                    {
                        return 0;
                    }
                    int numTurns = m_Game.currentTurn / 2;
                    // 8 turns gives 100 - 40 = 60, and 16 turns gives 20. Past 16 the score stays
                    // at 20, so it never drops below 20.
                    if(numTurns > 16)
                    {
                        return 20;
                    }
                    return 100 - (5 * numTurns);
                case EScoreStat.Accuracy:
                    return player.PlayerStats.GetHitPercentage();
                case EScoreStat.ShipsDestroyed:
                    int remainingShips = m_Game.GetOpponentForPlayer(player.playerId).GetNumShips();
                    // Counted against five ships: an opponent with 2 ships left gives (5 - 2) * 20
                    // = 60.
                    return (5 - remainingShips) * 20;
                default:
                    return 0;
            }
        }

        private void _CreateStat(string description, string you, string opponent)
        {
            // worldPositionStays is false, so the row takes its position from the layout's local
            // space.
            GameObject go = Instantiate(m_GameStatPrefab, m_Layout, false);

            go.GetComponent<EndGameStat>().Show(description, you, opponent);
        }

        private void _CreateStat(string description, int you, int opponent)
        {
            _CreateStat(description, you.ToString(), opponent.ToString());
        }

        /// <summary>
        /// The file name has minute precision, so a second save in the same minute with the same
        /// game type overwrites the first.
        /// </summary>
        public void SaveReplay()
        {
            if (!Directory.Exists(Utils.GetDataPath()))
                Directory.CreateDirectory(Utils.GetDataPath());

            string gameInfo = "AI";
            // Only this exact logic type name is labelled Multiplayer; anything else is labelled
            // AI.
            if (m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId).m_PlayerLogicType == "Battleship.GameLogic.Player.RemotePlayerLogic")
                gameInfo = "Multiplayer";

            string date = System.DateTime.Now.ToString("yyyy_MM_dd-HH_mm");

            string path = Utils.GetDataPath() + date + "-" + gameInfo + ".json";

            // TypeNameHandling.All writes a $type entry for each object, so polymorphic members
            // can be deserialized back to their concrete types.
            string data = JsonConvert.SerializeObject(m_Game, Formatting.Indented, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
            byte[] dataArray = Encoding.UTF8.GetBytes(data);
            File.WriteAllBytes(path, dataArray);
            // Hiding the button stops a second save from this screen.
            m_ReplayButton.gameObject.SetActive(false);
        }
    }
}
