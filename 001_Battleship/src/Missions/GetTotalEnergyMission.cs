/*
 * Adds up energy gained across finished games toward a target of 50, 100 or 150 for pools 0, 1 and
 * 2.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class GetTotalEnergyMission : MissionObjective
    {
        public GetTotalEnergyMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 50;
            m_TargetValue = n + (pool * n);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds the game's totalEnergyGained to progress. The description text below is fixed
            // English.
            m_CurrentValue += stats.totalEnergyGained;
        }

        public override string ToString()
        {
            return string.Format("Get a total of {0} energy", m_TargetValue.ToString());
        }
    }
}
