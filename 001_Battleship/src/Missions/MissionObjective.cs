/*
 * Abstract base for missions. It holds the key, pool tier, progress, target and properties, and
 * advances progress only when every rule accepts the latest stats.
 */
using FENLEREN.Debugging;
using I2.Loc;

namespace Battleship.Missions
{
    public abstract class MissionObjective
    {
        protected EMission m_Key;
        protected int m_Pool;
        protected int m_CurrentValue;
        protected int m_TargetValue;
        protected MissionPropertiesWrapper m_Props;

        /// <summary>
        /// Each subclass constructor sets this. UpdateMission iterates over it, so it must not be
        /// left null.
        /// </summary>
        protected MissionRule[] m_Rules;

        protected abstract void _UpdateProgress(MissionStats stats);

        public MissionObjective(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0)
        {
            m_Key = key;
            m_Pool = pool;
            // savedValue restores progress from an earlier session. The default of 0 starts fresh.
            m_CurrentValue = savedValue;
            m_Props = props;
        }

        /// <summary>
        /// Returns m_Pool, which some subclasses overwrite after clamping or forcing it.
        /// </summary>
        public int revisedPool
        {
            get
            {
                return m_Pool;
            }
        }

        public int UpdateMission(MissionStats stats)
        {
            // Rules run in array order, and the first failure returns progress unchanged without
            // calling _UpdateProgress. An empty array lets every update through.
            foreach (MissionRule item in m_Rules)
            {
                if (!item.Check(stats, m_Props))
                {
                    return m_CurrentValue;
                }
            }
            _UpdateProgress(stats);
            M.Log("Mission.Objective", "updated progress for: " + m_Key + " - " + m_CurrentValue + "/" + m_TargetValue);
            // Returns progress only. Comparing it with targetValue is left to the caller.
            return m_CurrentValue;
        }

        public int targetValue
        {
            get
            {
                return m_TargetValue;
            }
        }

        public abstract override string ToString();
    }
}
