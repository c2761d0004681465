/*
 * Debug label that shows the user's current rank and the stars still needed for the next one. The
 * label refreshes on each mission debug update, and once in Start.
 */
using Battleship.Missions;
using FENLEREN;
using FENLEREN.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.Ranks
{
    public class DebugRankContainer : MonoBehaviour
    {
        public TextMeshProUGUI text;

        private void Start()
        {
            // The event's arguments are ignored; the rank is always recomputed from the user's
            // stars.
            Singleton<MissionSystem>.Instance.DebugMissionUpdate += _UpdateRank;
            _UpdateRank(null);
        }

        private void _UpdateRank(string[] arg0)
        {
            M.Log("Debug Rank", "_UpdateRank " + Singleton<AppController>.Instance.User.stars);
            int stars = Singleton<AppController>.Instance.User.stars;
            int currentRank = RankSystem.GetRankFromStars(stars);
            int nextRankStars = RankSystem.GetTotalStarsToRank(currentRank + 1);
            // With ranks needing 10, 10 and 10 stars, 15 stars gives rank 1; the total needed for
            // rank 2 is 20, so this shows 5.
            int starsToRank = nextRankStars - stars;

            string rankStr = "Rank: " + currentRank + "\nTo Rank Up: " + starsToRank + " stars";

            text.text = rankStr;
        }
    }
}
