/*
 * Keeps game achievement state on top of AchievementSystem. Counters for four stats are stored in
 * PlayerPrefs, and each increment checks the achievements tied to that stat against the threshold
 * in their names; reaching one marks it achieved and saves the flag. Every new unlock then checks
 * whether all other achievements are done, which unlocks ACH_ACHIEVE_ALL. Awake reapplies the
 * saved flags to AchievementSystem.
 */
using FENLEREN.Achievements;
using FENLEREN.Debugging;

public class BattleshipAchievements : FENLEREN.Singleton< BattleshipAchievements >
{
    /// <summary>
    /// Names serve as AchievementSystem ids and PlayerPrefs keys, so renaming an entry loses its
    /// saved flag; the loops assume values run from 0 up to NUM_ACHIEVEMENTS − 1.
    /// </summary>
    public enum EAchievements
    {
        ACH_RANK_UP = 0,
        ACH_DESTROY_SHIPS_100,
        ACH_DESTROY_SHIPS_500,
        ACH_DESTROY_SHIPS_1000,
        ACH_COLLECT_MEDALS_12,
        ACH_COLLECT_MEDALS_38,
        ACH_COLLECT_MEDALS_128,
        ACH_SCORE_300,
        ACH_STREAK_4,
        ACH_WIN_GAMES_HARD_1,
        ACH_WIN_GAMES_HARD_10,
        ACH_WIN_GAMES_100,
        ACH_ACCURACY_50,
        ACH_ACHIEVE_ALL,

        /// <summary>
        /// Count sentinel rather than an achievement; the loops stop before it.
        /// </summary>
        NUM_ACHIEVEMENTS
    }

    /// <summary>
    /// Stat counters share the "achievement_" key prefix with achievement flags. Achievements
    /// absent from the stat table, such as ACH_RANK_UP or ACH_STREAK_4, are unlocked in this class
    /// only through direct SetAchieved calls.
    /// </summary>
    public enum EAchievementStats
    {
        STAT_GAMES_WON = 0,
        STAT_GAMES_WON_HARD,
        STAT_SHIPS_DESTROYED,
        STAT_MEDALS_COLLECTED,
    }
    /// <summary>
    /// The achievements each stat unlocks; the number closing an achievement's name is the progress it needs.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<EAchievementStats, EAchievements[]> s_StatAchievements =
        new System.Collections.Generic.Dictionary<EAchievementStats, EAchievements[]>
    {
        { EAchievementStats.STAT_GAMES_WON, new[] { EAchievements.ACH_WIN_GAMES_100 } },
        { EAchievementStats.STAT_GAMES_WON_HARD, new[] { EAchievements.ACH_WIN_GAMES_HARD_1, EAchievements.ACH_WIN_GAMES_HARD_10 } },
        { EAchievementStats.STAT_SHIPS_DESTROYED, new[] { EAchievements.ACH_DESTROY_SHIPS_100, EAchievements.ACH_DESTROY_SHIPS_500, EAchievements.ACH_DESTROY_SHIPS_1000 } },
        { EAchievementStats.STAT_MEDALS_COLLECTED, new[] { EAchievements.ACH_COLLECT_MEDALS_12, EAchievements.ACH_COLLECT_MEDALS_38, EAchievements.ACH_COLLECT_MEDALS_128 } },
    };

    /// <summary>
    /// Progress and achieved flags are kept in PlayerPrefs under "achievement_" + their name, so they last
    /// from one start to the next; the saved flags are marked in AchievementSystem when this comes to life.
    /// </summary>
    private void Awake()
    {
        for ( int i = 0 ; i < (int)EAchievements.NUM_ACHIEVEMENTS ; ++i )
        {
            AchievementMetadata achievementObj = AchievementSystem.Instance.GetAchievementById( ((EAchievements)i).ToString() );
            if ( achievementObj != null && UnityEngine.PlayerPrefs.GetInt( "achievement_" + (EAchievements)i ) == 1 )
            {
                achievementObj.achieved = true;
            }
        }
    }

    public void IncrementProgress( EAchievementStats stat, int incrementValue = 1)
    {
        // A missing key reads as 0, so the first increment of 1 stores 1. Example: at 99 ships,
        // one more destroyed stores 100 and unlocks ACH_DESTROY_SHIPS_100.
        int progress = UnityEngine.PlayerPrefs.GetInt( "achievement_" + stat ) + incrementValue;
        UnityEngine.PlayerPrefs.SetInt( "achievement_" + stat, progress );
        M.LogF( "Achievements", "{0} progress {1}", stat, progress );

        foreach ( EAchievements achievement in s_StatAchievements[stat] )
        {
            string name = achievement.ToString();
            // Parses the digits after the last underscore, so ACH_WIN_GAMES_HARD_10 needs progress
            // of 10; achievements already unlocked fall through SetAchieved's guard.
            if ( progress >= int.Parse( name.Substring( name.LastIndexOf( '_' ) + 1 ) ) )
            {
                SetAchieved( achievement );
            }
        }
    }

    public void SetAchieved(EAchievements achievement)
    {
        AchievementMetadata achievementObj = AchievementSystem.Instance.GetAchievementById( achievement.ToString() );
        // The guard makes repeat calls no-ops, so the flag is written and the all-check runs once
        // per achievement; ids missing from AchievementSystem are ignored and never saved.
        if ( achievementObj != null && !achievementObj.achieved )
        {
            achievementObj.achieved = true;
            UnityEngine.PlayerPrefs.SetInt( "achievement_" + achievement, 1 );
            M.Log( "Achievements", "achieved " + achievement.ToString() );
            // When this unlocks ACH_ACHIEVE_ALL, the check runs once more and stops at once
            // because that entry is now achieved.
            _CheckAllAchieved();
        }
    }

    private void _CheckAllAchieved()
    {
        AchievementMetadata mAllAchievements = AchievementSystem.Instance.GetAchievementById( EAchievements.ACH_ACHIEVE_ALL.ToString() );
        if ( mAllAchievements != null )
        {
            if ( !mAllAchievements.achieved )
            {
                bool bAll = true;
                for ( int i = 0 ; i < (int)EAchievements.NUM_ACHIEVEMENTS ; ++i )
                {
                    var achievement = (EAchievements)i;
                    AchievementMetadata achievementObj = AchievementSystem.Instance.GetAchievementById( achievement.ToString() );
                    // Missing metadata is logged but does not block the result; ACH_ACHIEVE_ALL
                    // itself is left out of the test.
                    if ( achievementObj == null )
                    {
                        M.LogWarning("Achievements" , "achievement not found! " + achievement.ToString() );
                    }
                    if ( achievement != EAchievements.ACH_ACHIEVE_ALL )
                    {
                        if ( achievementObj != null && !achievementObj.achieved)
                        {
                            bAll = false;
                        }
                    }
                }

                if ( bAll )
                {
                    SetAchieved( EAchievements.ACH_ACHIEVE_ALL );
                }
            }
        }
    }
}
