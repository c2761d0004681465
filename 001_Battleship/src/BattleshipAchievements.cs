using FENLEREN.Achievements;
using FENLEREN.Debugging;

public class BattleshipAchievements : FENLEREN.Singleton< BattleshipAchievements >
{
    /// <summary>
    /// Enum values must stay contiguous from 0, because the all-achieved check loops up to
    /// NUM_ACHIEVEMENTS.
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

        NUM_ACHIEVEMENTS
    }

    public enum EAchievementStats
    {
        STAT_GAMES_WON = 0,
        STAT_GAMES_WON_HARD,
        STAT_SHIPS_DESTROYED,
        STAT_MEDALS_COLLECTED,
    }
    public void IncrementProgress( EAchievementStats stat, int incrementValue = 1)
    {
    }

    public void SetAchieved(EAchievements achievement)
    {
    }

    /// <summary>
    /// Grants the meta achievement only once every other achievement is achieved.
    /// </summary>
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
                    if ( achievementObj == null )
                    {
                        M.LogWarning("Achievements" , "achievement not found! " + achievement.ToString() );
                    }
                    // Entries missing from AchievementSystem are logged but do not block the meta
                    // achievement.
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
