using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class CollectScoreMatchMission : MissionObjective
    {
        public CollectScoreMatchMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            // Needs one qualifying match. The score threshold itself is stored in the properties,
            // not in the target.
            m_TargetValue = 1;
            // Pool tiers map to 250, 270 and 300. Any other pool, including a negative one, falls
            // back to 250.
            switch (pool)
            {
                case 0:
                    props.minScore = 250;
                    break;
                case 1:
                    props.minScore = 270;
                    break;
                case 2:
                    props.minScore = 300;
                    break;
                default:
                    props.minScore = 250;
                    break;
            }
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new GainedScoreRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Overwrites progress rather than adding to it, so the value is the latest qualifying
            // match's score.
            m_CurrentValue = stats.score;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission14"), m_Props.minScore.ToString());
        }
    }
}
