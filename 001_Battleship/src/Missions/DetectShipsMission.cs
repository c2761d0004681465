/*
 * Counts ships detected across finished games. The target is 15, 30 or 45 for pools 0, 1 and 2.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class DetectShipsMission : MissionObjective
    {
        public DetectShipsMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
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
            // Adds the game's detected-ship count, which is a plain integer rather than a
            // collection.
            m_CurrentValue += stats.shipsDetected;
        }

        public override string ToString()
        {
            return string.Format("Detect {0} ships using the Sonar", m_TargetValue.ToString());
        }
    }
}
