/*
 * A ProgressBar for rank stars. The value-based Init writes the fields directly and applies them
 * once; ResetForRank starts from zero toward the stars the given rank needs; Init(User) shows the
 * stars earned inside the user's current rank.
 */
using UnityEngine;
using UnityEngine.UI;

using Battleship.Ranks;
using Battleship.Data;

namespace Battleship.UI
{
    public class RankProgressBar : ProgressBar
    {
        [SerializeField]
        private Image m_MedalIcon = null;

        public Image MedalIcon
        {
            get
            {
                return m_MedalIcon;
            }
        }

        public void Init(float initialVal, float maxVal, bool wholeNums = false, bool showProgressLabel = true)
        {
            // Fields are set directly rather than through the properties, so the slider and label
            // update only once, in _UpdateParams.
            m_Value = initialVal;
            m_MaxValue = maxVal;
            m_WholeNumbers = wholeNums;
            ShowProgressLabel = showProgressLabel;

            _UpdateParams();
        }

        public void ResetForRank(int rank)
        {
            RankWrapper rankInfo = RankSystem.GetRankInfo(rank);
            Init(0, rankInfo.starsNeeded);
        }

        public void Init(User user)
        {
            var stars = user.stars;

            var rankNum = RankSystem.GetRankFromStars(stars);
            var totalStarsNextRankNum = RankSystem.GetTotalStarsToRank(rankNum + 1);

            float progressVal, progressMaxVal;

            // Worked case: if 17 stars is rank 3, rank 3 needs 12 in total and rank 4 needs 20,
            // then remaining is 3, the rank spans 8 and the bar shows 5 of 8.
            var remainingStars = totalStarsNextRankNum - stars;
            var totalStarsRank = RankSystem.GetTotalStarsToRank(rankNum);
            var totalForCurrentRank = totalStarsNextRankNum - totalStarsRank;

            progressVal = totalForCurrentRank - remainingStars;
            progressMaxVal = totalForCurrentRank;

            Init(progressVal, progressMaxVal);
        }
    }
}
