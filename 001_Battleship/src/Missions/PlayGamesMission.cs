/*
 * Counts finished games. The target is 3 plus 3 per pool step, so pool 2 needs 9.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlayGamesMission : MissionObjective
    {
        public PlayGamesMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 3;
            m_TargetValue = n + (pool * n);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // GameFinishedRule is the only rule listed, so no win or opponent check applies before
            // this increment.
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission1"), m_TargetValue.ToString());
        }
    }
}
