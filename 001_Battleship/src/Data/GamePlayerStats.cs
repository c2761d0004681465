/*
 * Per-player shot counters with a whole-number hit rate.
 */
using System;

namespace Battleship.Data
{
    [Serializable]
    public class GamePlayerStats
    {
        public int Hits;
        public int ShipsDestroyed;
        public int Misses;
        public int Detects;
        public int Shots;
        public int LongestChain;

        public GamePlayerStats()
        {
        }

        /// <summary>
        /// Truncates: 2 hits in 3 shots gives 66, and zero shots gives 0.
        /// </summary>
        public int GetHitPercentage()
        {
            if (Shots == 0)
            {
                return 0;
            }
            float p = (float)Hits / (float)Shots;
            return (int)(p * 100f);
        }
    }
}
