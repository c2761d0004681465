/*
 * Counts ships hit with the bomb ability across finished games, needing 20, 40 or 60 for pools 0,
 * 1 and 2.
 */
using Battleship.Data;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class HitShipsWithBombMission : MissionObjective
    {
        public HitShipsWithBombMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 20;
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Guards against a missing Bomb key, which the dictionary indexer would otherwise
            // reject with KeyNotFoundException.
            if (stats.shipsHitByAbility.ContainsKey(GamePlayer.EState.Bomb))
            {
                m_CurrentValue += stats.shipsHitByAbility[GamePlayer.EState.Bomb].Count;
            }
        }

        public override string ToString()
        {
            return string.Format("Hit {0} ships using the Bomb", m_TargetValue.ToString());
        }
    }
}
