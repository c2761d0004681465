/*
 * Counts wins in finished games against any opponent. The target is 2 plus 2 per pool step.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class WinGamesMission : MissionObjective
    {
        public WinGamesMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 2;
            m_TargetValue = n + (pool * n);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new WinGamesRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // WinGamesRule filters out losses, so each call here counts one win.
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission4"), m_TargetValue.ToString());
        }
    }
}
