using FENLEREN.Debugging;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Battleship.Ranks
{
    /// <summary>
    /// Ranks are loaded from a tab-separated resource file. Every method here needs LoadRanks to
    /// have run first, or m_Ranks is null.
    /// </summary>
    public static class RankSystem
    {
        private static List<RankWrapper> m_Ranks;

        /// <summary>
        /// Once the listed ranks are used up, each further rank costs this many stars.
        /// </summary>
        private static readonly int ENDGAME_LVLUP_STARS = 10;

        public static int maxRank { get { return m_Ranks.Count; } }

        public static void LoadRanks()
        {
            m_Ranks = new List<RankWrapper>();
            string filepath = "Ranks/ranks";

            M.Log("RankSystem", "Load ranks file: " + filepath);
            TextAsset rankText = Resources.Load<TextAsset>(filepath);

            if (rankText != null)
            {
                try
                {
                    StreamReader reader = new StreamReader(new MemoryStream(rankText.bytes));
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Each line holds rank, name, stars and badge, in that column order. Lines
                        // whose rank or stars don't parse, such as a header, are skipped. A line
                        // with fewer than four columns throws, and that ends the whole load,
                        // keeping only the ranks read so far.
                        string[] data = line.Split('\t');

                        int rank;
                        int stars;
                        if (int.TryParse(data[0], out rank) && int.TryParse(data[2], out stars))
                        {
                            string name = data[1];
                            string badge = data[3];

                            RankWrapper r = new RankWrapper(rank, name, stars, badge);
                            m_Ranks.Add(r);
                        }
                    }
                    reader.Close();
                }
                catch (System.Exception e)
                {
                    M.LogError("RankSystem", "error reading file: " + filepath + " e: " + e.Message);
                }
            }
            else
            {
                M.LogError("RankSystem", "Ranks file did not exist");
            }
        }

        public static bool IsRankUp(int prevStars, int currStars, out int newRank)
        {
            int oldRank = GetRankFromStars(prevStars);
            int currRank = GetRankFromStars(currStars);

            newRank = currRank;
            return currRank > oldRank;
        }

        /// <summary>
        /// starsNeeded values are per-rank amounts that add up to thresholds. With a list of 5, 10,
        /// 15, a total of 12 stars gives rank 1, the first index whose running total (15) is above
        /// 12. The result is never lower than savedRank.
        /// </summary>
        public static int GetRankFromStars(int stars, int savedRank = 0)
        {
            //Need this as well to indicate if the player has burnt through all ranks
            int totalStars = 0;
            int currRank = 0;//Default to 0 just in case

            int count = m_Ranks.Count;
            for(int i = 0; i < count; ++i)
            {
                totalStars += m_Ranks[i].starsNeeded;
                if(totalStars > stars)
                {
                    currRank = i;
                    break;
                }
            }

            // This is only 0 or more when the loop never broke, meaning the stars reach the sum
            // of all listed ranks. With a sum of 30 and 55 stars, the result is count + 25/10 =
            // count + 2.
            int starsDiff = stars - totalStars;
            if(starsDiff >= 0)
            {
                //Can rank up after
                //10 star minimum required
                int overflow = starsDiff / ENDGAME_LVLUP_STARS;
                currRank = count + overflow;
            }

            if(currRank < savedRank)
            {
                currRank = savedRank;
            }

            return currRank;
        }

        /// <summary>
        /// Returns the cumulative stars at which a rank begins. Ranks past the list add
        /// ENDGAME_LVLUP_STARS each: with a list sum of 30 and count 3, rank 5 needs 30 + 2 * 10 =
        /// 50.
        /// </summary>
        public static int GetTotalStarsToRank(int rank)
        {
            int totalStars = 0;
            int count = m_Ranks.Count;

            for(int i = 0; i < count; ++i)
            {
                if(i == rank)
                {
                    return totalStars;
                }

                totalStars += m_Ranks[i].starsNeeded;
            }

            for(int i = count; i < rank; ++i)
            {
                totalStars += ENDGAME_LVLUP_STARS;
            }

            return totalStars;
        }

        /// <summary>
        /// Spends the reward on the ranks above currentRank, one after another; ranks past the list
        /// need ENDGAME_LVLUP_STARS each. A rank is added only when the stars left are strictly more
        /// than it needs. remainder holds the stars available before the last rank was checked.
        /// </summary>
        public static RankWrapper[] GetRankUpsFromReward(int reward, int currentRank, out int remainder)
        {
            int i = 1;
            int starsLeft = reward;
            RankWrapper currRank;
            List<RankWrapper> ranks = new List<RankWrapper>();

            remainder = starsLeft;
            while(starsLeft > 0)
            {
                remainder = starsLeft;
                currRank = GetRankInfo(currentRank + i);

                if(starsLeft > currRank.starsNeeded)
                {
                    ranks.Add(currRank);
                }

                starsLeft = starsLeft - currRank.starsNeeded;

                ++i;
            }

            return ranks.ToArray();
        }

        /// <summary>
        /// Matches by the rank number from the file rather than by list position. A rank past the
        /// list needs ENDGAME_LVLUP_STARS, as GetTotalStarsToRank counts it; any other rank that
        /// no line matches gives default(RankWrapper).
        /// </summary>
        public static RankWrapper GetRankInfo(int rank)
        {
            if (rank > maxRank)
            {
                return new RankWrapper(rank, null, ENDGAME_LVLUP_STARS, null);
            }
            return m_Ranks.Find(x => x.rank == rank);
        }
    }

    public struct RankWrapper
    {
        public int rank;
        public string rankName;
        public int starsNeeded;
        public string badgeName;


        public RankWrapper(int r, string rn, int s, string b)
        {
            rank = r;
            rankName = rn;
            starsNeeded = s;
            badgeName = b;
        }

        public void Print()
        {
            M.LogF("RankWrapper", "rank: {0} rankName: {1} stars: {2} badge: {3}", rank, rankName, starsNeeded, badgeName);
        }
    }
}
