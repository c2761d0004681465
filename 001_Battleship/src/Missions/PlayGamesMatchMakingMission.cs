/*
 * Counts finished games against a remote opponent. The target is 3, 6 or 9 for pools 0, 1 and 2.
 */
using Battleship.Data;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlayGamesMatchMakingMission : MissionObjective
    {
        public PlayGamesMatchMakingMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 3;
            m_TargetValue = n + (pool * n);
            // Stores the Remote logic type name in props so PlayOppponentRule can compare against
            // it.
            string opType = GamePlayer.ELogicType.Remote.ToString();
            m_Props.opponentType = opType;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new PlayOppponentRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission3"), m_TargetValue.ToString());
        }
    }
}
