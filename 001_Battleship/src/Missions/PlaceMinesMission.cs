/*
 * Five counter missions, each adding one per-game stat to progress after a finished game. Each
 * target is a base amount times one plus the pool. The bases are 5 mines placed, 3 successful
 * mines, 90 cells fired, 100 sonar uses and 8 bomb uses, so pool 2 triples each one. All of them
 * rely only on GameFinishedRule.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class PlaceMinesMission : MissionObjective
    {
        public PlaceMinesMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 5;
            // Pool 0 needs 5 mines, pool 1 needs 10 and pool 2 needs 15.
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds this game's minesPlaced count.
            m_CurrentValue += stats.minesPlaced;
        }

        public override string ToString()
        {
            return string.Format("Place {0} Mines", m_TargetValue.ToString());
        }
    }
    
    public class PlaceMinesSuccessfulMission : MissionObjective
    {
        public PlaceMinesSuccessfulMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 3;
            // Needs 3, 6 or 9 successful mines for pools 0, 1 and 2.
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Counts only the mines the game stats record as successful.
            m_CurrentValue += stats.minesPlacedSucessful;
        }

        public override string ToString()
        {
            return string.Format("Place {0} successful Mines", m_TargetValue.ToString());
        }
    }


    public class FireCellsMission : MissionObjective
    {
        public FireCellsMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 90;
            // Needs 90, 180 or 270 cells for pools 0, 1 and 2.
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue += stats.numCellsFired;
        }

        public override string ToString()
        {
            // This text is localized, while the other four missions in this file use fixed English
            // strings.
            return string.Format(Utils.GetTranslation("Missions/Text/Mission11"), m_TargetValue.ToString());
        }
    }

    public class UseSonarMission : MissionObjective
    {
        public UseSonarMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 100;
            // Needs 100, 200 or 300 sonar uses for pools 0, 1 and 2.
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds numSonarsUsed from the game stats.
            m_CurrentValue += stats.numSonarsUsed;
        }

        public override string ToString()
        {
            return string.Format("User Sonar {0} times", m_TargetValue.ToString());
        }
    }

    public class UseBombMission : MissionObjective
    {
        public UseBombMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 8;
            // Needs 8, 16 or 24 bomb uses for pools 0, 1 and 2.
            m_TargetValue = n + (n * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds numBombsUsed from the game stats.
            m_CurrentValue += stats.numBombsUsed;
        }

        public override string ToString()
        {
            return string.Format("Use Bombs {0} times", m_TargetValue.ToString());
        }
    }
}
