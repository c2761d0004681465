/*
 * Adds up score across finished games toward a total that grows with the pool tier.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class CollectTotalScoreMission : MissionObjective
    {
        public CollectTotalScoreMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 600;
            // Pool 0 needs 600, pool 1 needs 1200 and pool 2 needs 1800.
            m_TargetValue = n + (pool * n);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Each finished game's score is added on top of saved or earlier progress.
            m_CurrentValue += stats.score;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission13"), m_TargetValue.ToString());
        }
    }
}
