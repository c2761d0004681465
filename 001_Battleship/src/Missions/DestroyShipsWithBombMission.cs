/*
 * Counts ships destroyed with the bomb ability across finished games. The target is 5 plus 5 per
 * pool step.
 */
using Battleship.Data;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class DestroyShipsWithBombMission : MissionObjective
    {
        public DestroyShipsWithBombMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 5;
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // The per-ability dictionary can lack a Bomb entry. Indexing it directly would then
            // throw KeyNotFoundException.
            if (stats.shipsDestroyedByAbility.ContainsKey(GamePlayer.EState.Bomb))
            {
                m_CurrentValue += stats.shipsDestroyedByAbility[GamePlayer.EState.Bomb].Count;
            }
        }

        public override string ToString()
        {
            // Fixed English text, not looked up through the translation table.
            return string.Format("Destroy {0} ships with the Bomb", m_TargetValue.ToString());
        }
    }
    
}
