/*
 * Passes a mission when the player's accuracy in the match stats is at least the minAccuracy in
 * the properties.
 */
using FENLEREN.Debugging;
using UnityEngine;

namespace Battleship.Missions
{
    public class AccuracyGreaterThanRule : IMissionRule
    {
        public AccuracyGreaterThanRule()
        {
        }

        public bool Check(MissionStats stats, MissionPropertiesWrapper args)
        {
            // Inclusive check, so an accuracy equal to the threshold passes.
            return stats.playerAccuracy >= args.minAccuracy;
        }
    }
}
