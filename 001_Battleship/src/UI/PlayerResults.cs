/*
 * Builds one player's side of the end-of-game results screen: winner artwork, a win or lose
 * commander portrait with its name, and a column of stat rows made from a prefab. For the local
 * player only, Init first updates saved user stats and achievements through CalculateStats and
 * logs a GameCompleted analytics event. The score row starts with the text "0" and its label is
 * kept; computing the score row's string stores the score in m_Score. FlagWinner later counts the
 * label up to that score with LeanTween, adding winner emphasis and sounds. Cleanup cancels any
 * running tween, which snaps the label to its final state, and destroys the rows.
 */
using System;
using Battleship.Audio;
using Battleship.Data;
using Battleship.GameLogic.Player;
using Battleship.GameSparks;
using FENLEREN;
using FENLEREN.Analytics;
using FENLEREN.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
    public class PlayerResults : MonoBehaviour
    {
        /// <summary>
        /// Set only when _GetStatsString handles the Score stat during Init; both the Score
        /// property and the counter animation read it.
        /// </summary>
        private int m_Score;
        /// <summary>
        /// Created in Init and written by the animation and by _CancelScoreTween, so FlagWinner
        /// needs Init to have run first.
        /// </summary>
        private TextMeshProUGUI m_ScoreLabel;

        [SerializeField]
        private TextMeshProUGUI m_PlayerCommanderName = null;
        [SerializeField]
        private Image m_CommanderAvatar = null;

        [SerializeField]
        private Transform m_ResultsBg = null;

        [SerializeField]
        private Transform m_ResultsTable = null;
        [SerializeField]
        private Transform m_TableEntryPrefab = null;

        [SerializeField]
        private Sprite m_PlayerResultsBgSprite = null;
        [SerializeField]
        private Sprite m_PlayerResultsHeaderSprite = null;

        [SerializeField]
        private Transform[] m_VictoryElements = null;

        private Game m_Game;
        private GamePlayer m_Player;
        private bool m_IsLocalPlayer;
        private bool m_IsWinner;

        /// <summary>
        /// The running tween: first the count-up, then the winner's font bounce. It is null when
        /// nothing is running.
        /// </summary>
        private LTDescr m_ScoreTween;

        public int Score
        {
            get { return m_Score; }
        }

        public void Init(Game game, GamePlayer player)
        {
            m_Game = game;
            m_Player = player;
            m_IsLocalPlayer = game.GetLocalPlayer().playerId == player.playerId;
            m_IsWinner = game.winnerId == player.playerId;

            // The winner's background and its first child, the header image, get the alternate
            // sprites; a loser keeps the prefab's sprites.
            if (m_IsWinner)
            {
                m_ResultsBg.GetComponent<Image>().sprite = m_PlayerResultsBgSprite;
                m_ResultsBg.GetChild(0).GetComponent<Image>().sprite = m_PlayerResultsHeaderSprite;
            }

            if (m_IsLocalPlayer)
            {
                CalculateStats(m_IsWinner);

                // Difficulty is reported only for games against AI or fake multiplayer matches.
                // Otherwise it is -1, and casting -1 to the enum prints "-1" unless the enum
                // defines that value.
                bool isStoryCampaign = m_Game.GameModifiers.Variation == EVariation.VsAI
                                       || m_Game.OpponentInfo.IsFakeMPMatch;
                int aiDiff = isStoryCampaign ? m_Game.GameModifiers.AIDiff : -1;

                // The "Score" parameter below calls _CalculateScore again, so the per-stat log
                // lines appear once more for each call.
                string outcome = m_Game.winnerId == m_Game.GetLocalPlayer().playerId ? "Won" : "Lost";
                AnalyticsSystem.Instance.LogEvent(new AnalyticsEvent("GameCompleted")
                    .AddParameter("Variation", m_Game.GameModifiers.Variation.ToString())
                    .AddParameter("Mode", m_Game.GameModifiers.GameMode.ToString())
                    .AddParameter("Arena", m_Game.GetLocalPlayer().ArenaDescId)
                    .AddParameter("Commander", m_Game.GetLocalPlayer().commanderId)
                    .AddParameter("Difficulty", ((AIPlayerLogic.EAIDifficulty) aiDiff).ToString())
                    .AddParameter("Outcome", outcome)
                    .AddParameter("Score", _CalculateScore(player)));
            }

            // insert table entries
            Sprite commanderSprite = ResourceManager.LoadCommanderTexture(
                                        string.Format("{0}_{1}", m_Player.commanderId, 
                                        m_IsWinner ? "WIN" : "LOSE"));
            m_CommanderAvatar.sprite = commanderSprite;
            m_PlayerCommanderName.text = Utils.GetTranslation("General/Commander/" + player.commanderId.ToUpper(), false);
            // Walks the EResultStats values 0 to 6 by integer value. The Score stat gets a
            // half-height blank spacer and then a label with "0", 1.5 times the height and a
            // larger maximum font. ShipsDestroyed gets no row. Every other stat gets a normal row.
            for (int i = 0; i < 7; ++i)
            {
                // The string is built even for rows that are skipped or shown as "0", because
                // building the Score string is what sets m_Score.
                string statsString = _GetStatsString(player, (EResultStats)i);

                if (i == ((int) EResultStats.Score))
                {
                    _InsertEntry(string.Empty, 50f, 0.5f);
                    m_ScoreLabel = _InsertEntry("0", 65, 1.5f);
                }
                else if (i != ((int) EResultStats.ShipsDestroyed))
                {
                    _InsertEntry(statsString, 50, 1f);
                }
            }
        }

        /// <summary>
        /// Only the winner shows the victory elements, but both sides run the score count-up.
        /// </summary>
        public void FlagWinner()
        {
            if (m_IsWinner)
            {
                foreach (var ve in m_VictoryElements)
                {
                    ve.gameObject.SetActive(true);
                }
            } 

            _AnimateScore();
        }

        private string _GetStatsString(GamePlayer player, EResultStats stat)
        {
            string statsString = string.Empty;

            switch (stat)
            {
                case EResultStats.ShipsDestroyed:
                    // Shown as a count out of five ships.
                    statsString = player.PlayerStats.ShipsDestroyed + "/5"; break;
                case EResultStats.Shots:
                    statsString = player.PlayerStats.Shots.ToString(); break;
                case EResultStats.Hits:
                    statsString = player.PlayerStats.Hits.ToString(); break;
                case EResultStats.Misses:
                    statsString = player.PlayerStats.Misses.ToString(); break;
                case EResultStats.Accuracy:
                    statsString = player.PlayerStats.GetHitPercentage() + "%"; break;
                case EResultStats.HitStreak:
                    statsString = player.PlayerStats.LongestChain.ToString(); break;
                case EResultStats.Score:

                    int score = _CalculateScore(player);
                    m_Score = score;
                    statsString = score.ToString();
                    break;
            }

            return statsString;
        }

        public void Cleanup()
        {
            _CancelScoreTween();

            // Iterating a Transform yields its direct children. Destroy takes effect at the end of
            // the frame, so the children stay in place while the loop runs.
            foreach (var obj in m_ResultsTable)
            {
                Destroy(((Transform) obj).gameObject);
            }
        }

        /// <summary>
        /// Each row label starts fully transparent (alpha 0). Its text is right-aligned for the
        /// local player and left-aligned for the other player. The prefab's preferred height is
        /// multiplied by entryScaleWeight, so 1.5 makes the row half as tall again.
        /// </summary>
        private TextMeshProUGUI _InsertEntry(string entryText = "", float fontMaxSize = 50f, float entryScaleWeight = 1f)
        {
            var entry = Instantiate(m_TableEntryPrefab, m_ResultsTable);

            var label = entry.GetComponentInChildren<TextMeshProUGUI>();
            label.text = entryText;
            label.fontSizeMax = fontMaxSize;
            label.alignment = m_IsLocalPlayer ? TextAlignmentOptions.BaselineRight : TextAlignmentOptions.BaselineLeft;
            label.color = new Color(1f, 1f, 1f, 0f);

            var le = entry.GetComponent<LayoutElement>();
            le.preferredHeight *= (float) entryScaleWeight;

            return label;
        }

        /// <summary>
        /// Sums the EScoreStat values 0 to 3. For example, a winner at currentTurn 20 with 40%
        /// accuracy whose opponent has 0 ships gets 100 + 50 + 40 + 100 = 290. A loser gets 25 for
        /// the bonus and 0 for turns.
        /// </summary>
        private int _CalculateScore(GamePlayer player)
        {
            int score = 0;
            for (int i = 0; i < 4; ++i)
            {
                int statScore = _CalculateScoreForStat(player, (EScoreStat) i);

                M.LogF("EndGameStats", "player {0}: score for stat {1} is {2}", 
                        player.playerId, ((EScoreStat)i).ToString(), statScore);
                score += statScore;
            }

            return score; 
        }

        private int _CalculateScoreForStat(GamePlayer player, EScoreStat stat)
        {
            switch (stat)
            {
                case EScoreStat.Bonus:
                    return m_Game.winnerId == player.playerId ? 100 : 25;
                case EScoreStat.Turns:
                    if (m_Game.winnerId != player.playerId)
                        return 0;

                    // Integer halving: currentTurn 17 gives 8 and scores 100 − 40 = 60. At 16 the
                    // formula already gives 20, so beyond 16 the score stays flat at 20.
                    int normalizedTurns = m_Game.currentTurn / 2;
                    if (normalizedTurns > 16)
                    {
                        return 20;
                    }
                    return 100 - 5 * normalizedTurns;
                case EScoreStat.Accuracy:
                    return player.PlayerStats.GetHitPercentage();
                case EScoreStat.ShipsDestroyed:
                    // 20 points for each of five ships counted as gone by the opponent's
                    // GetNumShips. If it returns 3, the result is (5 − 3) × 20 = 40.
                    return (5 - m_Game.GetOpponentForPlayer(player.playerId).GetNumShips()) * 20;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Updates the local user's per-commander stats for the current game mode and saves them.
        /// Without a User or stats for that mode, nothing is incremented or saved and no accuracy
        /// or score achievement is set; the score is still computed, which logs it.
        /// </summary>
        private void CalculateStats(bool localWin)
        {
            bool win = localWin;

            GamePlayer localPlayer = m_Game.GetLocalPlayer();
            GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId);

            // Save stats
            var userStats = localPlayer.User != null ? localPlayer.User.GetStats(m_Game.GameModifiers.GameMode) : null;
            if (userStats != null)
            {
                userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.GamesPlayed);
                if (m_Game.GameModifiers.Variation == EVariation.VsAI)
                {
                    userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.LocalGamesPlayed);
                }
                else if (m_Game.GameModifiers.Variation == EVariation.Matchmaking)
                {
                    userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.MultiplayerGamesPlayed);
                }
                else if (m_Game.GameModifiers.Variation == EVariation.InviteFriend)
                {
                    userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.FriendGamesPlayed);
                }

                // Increment wins
                if (win)
                {
                    userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.GamesWon);
                    BattleshipAchievements.Instance.IncrementProgress(
                        BattleshipAchievements.EAchievementStats.STAT_GAMES_WON);
                    // Stored in the same halved-turn units as the Turns score and kept only when
                    // it beats, by being lower, the stored value.
                    userStats.SetIfLower(localPlayer.commanderId, UserStats.EUserStat.FastestGame, m_Game.currentTurn / 2);

                    if (m_Game.GameModifiers.Variation == EVariation.VsAI)
                    {
                        userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.LocalGamesWon);
                        // The hard-difficulty win achievement is checked only in the VsAI
                        // variation.
                        if (m_Game.GameModifiers.AIDiff == (int) AIPlayerLogic.EAIDifficulty.Hard)
                        {
                            BattleshipAchievements.Instance.IncrementProgress(
                                BattleshipAchievements.EAchievementStats.STAT_GAMES_WON_HARD);
                        }
                    }
                    else if (m_Game.GameModifiers.Variation == EVariation.Matchmaking)
                    {
                        userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.MultiplayerGamesWon);
                    }
                    else if (m_Game.GameModifiers.Variation == EVariation.InviteFriend)
                    {
                        userStats.Increment(localPlayer.commanderId, UserStats.EUserStat.FriendGamesWon);
                    }
               } 

                // check if accuracy is 50%
                if (localPlayer.PlayerStats.GetHitPercentage() >= 50)
                {
                    BattleshipAchievements.Instance.SetAchieved(
                        BattleshipAchievements.EAchievements.ACH_ACCURACY_50);
                }

                // Set damage stats
                userStats.SetIfHigher(localPlayer.commanderId, UserStats.EUserStat.BestAccuracy, 
                                        localPlayer.PlayerStats.GetHitPercentage());
            }

            // check score achievements
            var score = _CalculateScore(localPlayer);
            if (userStats != null)
            {
                // With the 290 example above, this threshold is not reached.
                if (score >= 300)
                {
                    BattleshipAchievements.Instance.SetAchieved(
                        BattleshipAchievements.EAchievements.ACH_SCORE_300);
                }

                userStats.SetIfHigher(localPlayer.commanderId, UserStats.EUserStat.BestScore, 
                    _CalculateScore(localPlayer));

                // Saving comes last, after every increment and record above, so they are all
                // included in the save.
                localPlayer.missionStats.SetScore(score);
                localPlayer.User.Save();
            }
        }

        /// <summary>
        /// The count-up lasts 0.005 s per point, so 290 points take 1.45 s. A score of 0 gives a
        /// zero-length tween.
        /// </summary>
        private void _AnimateScore()
        {
            _CancelScoreTween();

            // set up variables
            float stepWeight = 0.005f;
            float scoreTime = stepWeight * m_Score;
            float step = stepWeight / scoreTime;
            float finalVal = 0f;
            float tick = 0f;
            float freq = 0.1f;

            // animate score counter
            m_ScoreTween = LeanTween.value(m_ScoreLabel.gameObject, 0f, 1f, scoreTime).setOnUpdate(
                (float val) =>
                {
                    // Interpolates by tween progress and formats with the "N0" number format: no
                    // decimals, with group separators.
                    m_ScoreLabel.text = Mathf.Lerp(0f, (float)m_Score, val).ToString("N0");
                    finalVal += step;

                    // sound
                    tick += Time.deltaTime;
                    // While the counter runs, a tick sound plays roughly every 0.1 s of frame
                    // time, and only on the winner's side, whether or not that is the local
                    // player.
                    if (tick > freq)
                    {
                        tick = 0f;

                        if (m_IsWinner)
                        {
                            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundScoreCounterWinner, true);
                        }
                    }
                }).setOnComplete(() =>
                {
                    // emphasize score counter if local player is the winner
                    if (m_IsWinner)
                    {
                        // The winner's label turns gold and auto-sizing is switched off so
                        // fontSize can be driven directly. The size bounces from 1× to 1.5× over
                        // 0.5 s. Storing this tween in m_ScoreTween lets Cleanup cancel it too.
                        m_ScoreLabel.color = new Color32(247, 219, 23, 255);
                        float fontSize = m_ScoreLabel.fontSize;
                        m_ScoreLabel.enableAutoSizing = false;
                        m_ScoreTween = 
                            LeanTween.value(m_ScoreLabel.gameObject, 1f, 1.5f, 0.5f).setOnUpdate(
                                (float val) =>
                                {
                                    m_ScoreLabel.fontSize = fontSize * val;
                                }).setEaseOutBounce();

                        // only play sfx for score if local player is the winner

                        if (m_IsLocalPlayer)
                        {  
                            // The win and lose jingles play only for the local player's side, so
                            // each plays once per results screen.
                            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundScoreWinner, true);
                        }
                    }
                    else
                    {
                        if (m_IsLocalPlayer)
                        {
                            AudioSystem.Instance.PlayAudioFile(EAudioFile.SoundScoreLoser, true);
                        }
                    }
                });
        }

        /// <summary>
        /// Cancelling snaps the label to the exact final score in white with auto-sizing back on.
        /// When no tween is stored, the label is left untouched.
        /// </summary>
        private void _CancelScoreTween()
        {
            if (m_ScoreTween != null)
            {
                LeanTween.cancel(m_ScoreTween.id);
                m_ScoreTween = null;
                m_ScoreLabel.text = m_Score.ToString();
                m_ScoreLabel.color = Color.white;
                m_ScoreLabel.enableAutoSizing = true;
            }
        }
    }
}
