/*
 * One-shot mission completed by a finished game, with the target and the pool both fixed at 1.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlayFirstGameMission : MissionObjective
    {
        public PlayFirstGameMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            // Overrides the given pool, so revisedPool reports 1 whatever tier was requested.
            m_Pool = 1;
            m_TargetValue = 1;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Each finished game adds one.
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission19"), m_TargetValue.ToString());
        }
    }
}
