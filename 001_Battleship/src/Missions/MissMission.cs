/*
 * Counts missed shots across finished games. The target is 60, 120 or 180 for pools 0, 1 and 2.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class MissMission : MissionObjective
    {
        public MissMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 60;
            m_TargetValue = n + (pool * n);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // shotsMiss is an integer count added directly to progress.
            m_CurrentValue += stats.shotsMiss;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission15"), m_TargetValue.ToString());
        }
    }
}
