using Battleship.Data;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    /// <summary>
    /// Counts wins against an AI opponent. A finished game counts only when the opponent rule and
    /// the win rule also pass. The target is 2, 4 or 6.
    /// </summary>
    public class WinGamesCOMMission : MissionObjective
    {
        public WinGamesCOMMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 2;
            m_TargetValue = n + (pool * n);
            // PlayOppponentRule reads this AI type name from props.
            string opType = GamePlayer.ELogicType.AI.ToString();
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
            // The rules have already confirmed the win, so a plain increment is enough.
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission5"), m_TargetValue.ToString());
        }
    }
}
