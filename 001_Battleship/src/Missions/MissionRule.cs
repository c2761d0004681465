/*
 * Pass-or-fail rules for missions, each checking one field of a game's MissionStats, some against
 * a threshold or a name from MissionPropertiesWrapper; MissionRule pairs a rule with a property
 * array and passes Check on to the rule.
 */
using UnityEngine;


namespace Battleship.Missions
{
    public class GameFinishedRule : IMissionRule
    {
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            return stats.finishedGame;
        }
    }
    
    public class MadeStreakRule : IMissionRule
    {
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            // Passes at or above the threshold: minStreak 3 passes on a best turn of 3 hits.
            return stats.highestHitsInTurn >= args.minStreak;
        }
    }

    public class GainedScoreRule : IMissionRule
    {
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            return stats.score >= args.minScore;
        }
    }
    public class PlayOppponentRule : IMissionRule
    {
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            return stats.opponentType == args.opponentType;
        }

    }

	public class PlayWithCommanderRule : IMissionRule
	{
	    public bool Check(MissionStats stats, MissionPropertiesWrapper args)
	    {
            // A commander also matches under its name with "_CLA" appended: args "X" accepts "X"
            // and "X_CLA".
            var commanderCLA = args.commander + "_CLA";

	        return stats.playerCommander == args.commander || stats.playerCommander == commanderCLA;
	    }
	}

	public class PlayInArenaRule : IMissionRule
	{
	    public bool Check(MissionStats stats, MissionPropertiesWrapper args)
	    {
	        // The Classic grid of the arena ("<arena>Classic") also satisfies the rule.
	        return stats.arena == args.arena || stats.arena == args.arena + "Classic";
	    }
	}

	public class WinGamesRule : IMissionRule
    {
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            return stats.playerWin;
        }
    }

    public class TurnsTakenLessThanRule : IMissionRule
    {
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
    {
            // Strictly fewer: maxTurns 20 passes 19 turns and fails 20.
            return stats.turnsTaken < args.maxTurns;
        }
    }
    
    public struct MissionRule
    {
        public IMissionRule rule;
        public object[] properties;

        public MissionRule(IMissionRule rule, params object[] args)
        {
            this.rule = rule;
            this.properties = args;
        }

        /// <summary>
        /// Passes on to the wrapped rule with the caller's args.
        /// </summary>
        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            return rule.Check(stats, args);
        }
    }

	
}
