/*
 * Counts finished games against an AI opponent. The target is 3 plus 3 per pool step.
 */
using Battleship.Data;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlayGamesCOMMission : MissionObjective
    {
        public PlayGamesCOMMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 3;
            m_TargetValue = n + (pool * n);
            // The enum name of the AI logic type is stored as a string in the shared props.
            // PlayOppponentRule reads it there through the args passed to Check.
            string opType = GamePlayer.ELogicType.AI.ToString();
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
            return string.Format(Utils.GetTranslation("Missions/Text/Mission2"), m_TargetValue.ToString());
        }
    }
}
