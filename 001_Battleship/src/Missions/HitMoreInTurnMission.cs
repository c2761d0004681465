/*
 * One-shot mission for landing a streak of hits within a single turn. The needed streak length is
 * stored in props for MadeStreakRule.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class HitMoreInTurnMission : MissionObjective
    {
        public HitMoreInTurnMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            m_TargetValue = 1;
            // Pool is clamped to 0 or 1, so the streak needed is 2 or 3 hits.
            pool = Mathf.Clamp(pool, 0, 1);
            m_Pool = pool;
            int n = 2;
            props.minStreak = n + pool;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new MadeStreakRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Overwrites progress with the best hits-in-turn from the latest qualifying game.
            m_CurrentValue = stats.highestHitsInTurn;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission12"), m_Props.minStreak.ToString());
        }
    }
}
