/*
 * Counts wins against a remote opponent, needing 2, 4 or 6 depending on the pool.
 */
using Battleship.Data;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class WinGamesMatchMakingMission : MissionObjective
    {
        public WinGamesMatchMakingMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 2;
            m_TargetValue = n + (pool * n);
            // The Remote type name is stored in props for PlayOppponentRule to read.
            string opType = GamePlayer.ELogicType.Remote.ToString();
            m_Props.opponentType = opType;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new PlayOppponentRule()),
                new MissionRule(new WinGamesRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Reached only after the finished, opponent and win rules all pass.
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission6"), m_TargetValue.ToString());
        }
    }
}
