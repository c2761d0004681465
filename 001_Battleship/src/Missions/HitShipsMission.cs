/*
 * Counts ships hit across finished games. The target is 15 plus 15 per pool step.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class HitShipsMission : MissionObjective
    {
        public HitShipsMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 15;
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds the size of this game's shipsHit collection, so pool 1 needs 30 hits in total.
            m_CurrentValue += stats.shipsHit.Count;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission9"), m_TargetValue.ToString());
        }
    }
}
