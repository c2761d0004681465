/*
 * Counts ships destroyed across finished games toward a total set by the pool tier.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class DestroyShipsMission : MissionObjective
    {
        public DestroyShipsMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 10;
            // Pool 0 needs 10 ships, pool 1 needs 20 and pool 2 needs 30.
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds the number of entries in this game's destroyed-ship collection.
            m_CurrentValue += stats.shipsDestroyed.Count;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission10"), m_TargetValue.ToString());
        }
    }
}
