/*
 * Two one-shot missions that each need a single win meeting a threshold: at most a number of
 * turns, or at least an accuracy. Each writes its threshold into props before building its rule
 * list. Both add a language-dependent plural suffix to their text.
 */
using I2.Loc;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class WinGamesLessTurnsMission : MissionObjective
    {
        public WinGamesLessTurnsMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            m_TargetValue = 1;
            // Allows 26 turns for pool 0, 24 for pool 1 and 22 for pool 2.
            int maxTurns = 26 - (pool * 2);
            m_Props.maxTurns = maxTurns;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new TurnsTakenLessThanRule()),
                new MissionRule(new WinGamesRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            // The plural suffix is n for German and s otherwise. It is left empty while the target
            // is 1, which is always the case here.
            string langPrefix = "s";
            if (LocalizationManager.CurrentLanguageCode == "de")
            {
                langPrefix = "n";
            }
            return string.Format(Utils.GetTranslation("Missions/Text/Mission7"), m_TargetValue.ToString(), (m_TargetValue > 1 ? langPrefix : string.Empty), m_Props.maxTurns.ToString());
        }
    }

    public class WinGamesGreaterAccuracyMission : MissionObjective
    {
        public WinGamesGreaterAccuracyMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            m_TargetValue = 1;
            // Needs 25, 35 or 45 for pools 0, 1 and 2. AccuracyGreaterThanRule also accepts a
            // value equal to the threshold.
            int accuracy = 25 + (pool * 10);
            m_Props.minAccuracy = accuracy;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new AccuracyGreaterThanRule()),
                new MissionRule(new WinGamesRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            // Same suffix choice as the turns mission above.
            string langPrefix = "s";
            if (LocalizationManager.CurrentLanguageCode == "de")
            {
                langPrefix = "n";
            }
            return string.Format(Utils.GetTranslation("Missions/Text/Mission8"), m_TargetValue.ToString(), (m_TargetValue > 1 ? langPrefix : string.Empty), m_Props.minAccuracy.ToString());
        }
    }
}
