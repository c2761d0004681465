/*
 * Groups several mission objectives with the rules and shared properties they use. Each
 * constructor turns the pool tier into a target. Threshold missions also write their threshold
 * into the MissionPropertiesWrapper kept by the base class, and UpdateMission passes that same
 * object to every rule's Check. Counter missions add a stat or increment once per finished game.
 * One-shot missions set a target of 1 and increment only when every rule passes. PlayTimeMission
 * turns seconds into whole minutes, and WinGamesInRowMission resets its count on a loss.
 */
using System.Collections.Generic;
using I2.Loc;
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class FirstShotCountMission : MissionObjective
    {
        public FirstShotCountMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            // Pool is limited to 1 or 2, so the target is 2 or 4. The clamped value is written
            // back to m_Pool so that revisedPool reports it.
            pool = Mathf.Clamp(pool, 1, 2);
            m_Pool = pool;
            int n = 2;
            m_TargetValue = pool * n;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // Adds at most one per finished game, when that game's first shot hit.
            if (stats.hitFirstShot)
            {
                m_CurrentValue++;
            }
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission17"), m_TargetValue.ToString());
        }
    }
    
    public class FirstBloodMission : MissionObjective
    {
        public FirstBloodMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 2;
            // Pool 0 needs 2 games, pool 1 needs 4 and pool 2 needs 6.
            m_TargetValue = n + (pool * n);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            if (stats.hasFirstBlood)
            {
                m_CurrentValue++;
            }
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission18"), m_TargetValue.ToString());
        }
    }
    
    public class WinGamesInRowMission : MissionObjective
    {
        public WinGamesInRowMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 1;
            // Clamped to 1 or 2, giving a streak target of 2 or 3 wins. The clamped value is
            // stored so revisedPool reflects it.
            pool = Mathf.Clamp(pool, 1, 2);
            m_Pool = pool;
            m_TargetValue = n + pool;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // This runs only after every rule passes, so each counted game either extends the
            // streak or resets it.
            if (stats.playerWin)
            {
                m_CurrentValue++;
            }
            else
            {
                // A loss resets progress to zero, which makes this a count of consecutive wins
                // rather than total wins.
                m_CurrentValue = 0;
            }
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission21"), m_TargetValue.ToString());
        }
    }
    
    /// <summary>
    /// Passes when enough of the player's own fleet was never hit.
    /// </summary>
    public class WinGameIntactShipRule : IMissionRule
    {
        public WinGameIntactShipRule()
        {
        }

        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            // Intact ships are fleetSize minus the own ships hit. With a fleet of 5 and 3 hit, 2
            // are intact, so a threshold of 2 passes and 3 fails.
            int numIntactShips = stats.fleetSize - stats.ownShipsHit.Count;
            return numIntactShips >= args.minIntactShips;
        }
    }

    public class WinGameIntactShipMission : MissionObjective
    {
        private int m_NumShips = 0;
        public WinGameIntactShipMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            m_TargetValue = 1;
            // Pools below 2 require one intact ship and higher pools require two. The value goes
            // into props for WinGameIntactShipRule.
            m_NumShips = pool < 2 ? 1 : 2;
            props.minIntactShips = m_NumShips;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new WinGameIntactShipRule()),
                new MissionRule(new WinGamesRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            // The rules gate this call, so each qualifying win adds one toward the target of 1.
            m_CurrentValue++;
        }

        public override string ToString()
        {
            // There are separate translation keys for one ship and for more than one.
            if (m_NumShips < 2)
            {
                return string.Format(Utils.GetTranslation("Missions/Text/Mission22"), m_NumShips.ToString());
            }
            else
            {
                return string.Format(Utils.GetTranslation("Missions/Text/Mission23"), m_NumShips.ToString());
            }
        }
    }
    
    /// <summary>
    /// Passes when at least the required number of ships were destroyed at the same recorded value
    /// as their first hit.
    /// </summary>
    public class DestroyedShipsInOneTurnRule : IMissionRule
    {
        public DestroyedShipsInOneTurnRule()
        {
        }

        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            int destroyedInSingleTurn = 0;
            Dictionary<string, MissionStats.SShipHitDestroy> shipHitTurn = stats.shipsHitAndDestroyTurns;
            foreach (var item in shipHitTurn)
            {
                // Counts every entry whose shipDestroyed equals shipFirstHit. The total covers the
                // whole dictionary, not one group at a time.
                if (item.Value.shipDestroyed == item.Value.shipFirstHit)
                {
                    destroyedInSingleTurn++;
                }
            }
            return destroyedInSingleTurn >= args.destroyedShipsInOneTurn;
        }
    }

    public class DestroyEntireShipMission : MissionObjective
    {
        private int m_NumShips = 0;
        public DestroyEntireShipMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            m_TargetValue = 1;
            // One ship for pools below 2 and two otherwise. The value is stored in
            // props.destroyedShipsInOneTurn for the rule.
            m_NumShips = pool < 2 ? 1 : 2;
            props.destroyedShipsInOneTurn = m_NumShips;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new DestroyedShipsInOneTurnRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            if (m_NumShips < 2)
            {
                return string.Format(Utils.GetTranslation("Missions/Text/Mission24"), m_NumShips.ToString());
            }
            else
            {
                return string.Format(Utils.GetTranslation("Missions/Text/Mission25"), m_NumShips.ToString());
            }
        }
    }
    
    public class WinGameLessMissesMission : MissionObjective
    {
        private int m_MaxMisses = 0;
        public WinGameLessMissesMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            m_TargetValue = 1;
            int diff = 4;
            int maxMiss = 20;
            // The allowed misses shrink by 4 per pool step: pool 0 allows 20, pool 1 allows 16 and
            // pool 2 allows 12.
            m_MaxMisses = maxMiss - (pool * diff);
            props.maxMisses = m_MaxMisses;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new LessThanMissesRules())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission26"), m_MaxMisses.ToString());
        }
    }
    
    public class LessThanMissesRules : IMissionRule
    {
        public LessThanMissesRules()
        {
        }

        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            // Strict comparison: with maxMisses 16, a game with 15 misses passes and a game with
            // 16 fails.
            return stats.shotsMiss < args.maxMisses;
        }
    }

    /// <summary>
    /// Counts minutes played across finished games. The target is 30, 60 or 90 minutes for pools 0,
    /// 1 and 2.
    /// </summary>
    public class PlayTimeMission : MissionObjective
    {
        /// <summary>
        /// Holds seconds not yet converted into a full minute, carried from one game to the next.
        /// </summary>
        private float m_CurrValFloat = 0f;
        public PlayTimeMission(EMission key, int pool, MissionPropertiesWrapper props, int savedValue = 0) : base(key, pool, props, savedValue)
        {
            int n = 30;
            int diff = 30;
            m_TargetValue = n + (diff * pool);
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrValFloat += stats.timePlayedSeconds;
            // The cast truncates before the division, so 150.5 seconds becomes 150, giving 2
            // minutes.
            int inMinutes = (int)m_CurrValFloat / 60;
            // Only the whole minutes are subtracted, so 150.5 seconds leaves 30.5 for the next
            // game.
            m_CurrValFloat -= inMinutes * 60;
            m_CurrentValue += inMinutes;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission27"), m_TargetValue.ToString());
        }
    }
    
    public class HitShipAfterDestroyRule : IMissionRule
    {
        public HitShipAfterDestroyRule()
        {
        }

        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            // Reads a flag straight from the stats and ignores the properties.
            return stats.shipHitAfterDestroy;
        }
    }

    public class HitAfterDestroyMission : MissionObjective
    {
        public HitAfterDestroyMission(EMission key, int pool, MissionPropertiesWrapper props,
            int savedValue = 0) : base(key, pool, props, savedValue)
        {
            // Pool is forced to 1 whatever the argument is, and revisedPool reports 1.
            m_Pool = 1;
            m_TargetValue = 1;
            m_Rules = new MissionRule[]
            {
                new MissionRule(new GameFinishedRule()),
                new MissionRule(new HitShipAfterDestroyRule())
            };
        }

        protected override void _UpdateProgress(MissionStats stats)
        {
            m_CurrentValue++;
        }

        public override string ToString()
        {
            return string.Format(Utils.GetTranslation("Missions/Text/Mission28"));
        }
    }
    
    /// <summary>
    /// Serializable holder for per-mission parameters. Mission constructors write thresholds or
    /// selections into it, and rules read them in Check. The base class stores the same reference,
    /// so writes through props and through m_Props land on one object. Fields stay 0 or null until
    /// a constructor sets them.
    /// </summary>
    [System.Serializable]
    public class MissionPropertiesWrapper
    {
        public string commander;
        public string arena;
        public string opponentType;
        public int maxTurns = 0;
        public int minAccuracy = 0;
        public int minStreak = 0;
        public int minScore = 0;
        public int maxMisses = 0;
        public int minIntactShips = 0;
        public int destroyedShipsInOneTurn = 0;
    }
}
