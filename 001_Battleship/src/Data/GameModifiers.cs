/*
 * Rule settings for a match, copied by value because this is a struct, plus the mapping from a
 * commander to its fleet id.
 */
using System;

namespace Battleship.Data
{
    [Serializable]
	public struct GameModifiers
	{
		public bool ChainedShotsEnabled;
        public bool ShowNearMisses;
        public int GridSize;
        public bool IsReplay;
        public EGameMode GameMode;
        public EVariation Variation;
        public bool DynamicAbilityCosts;
        public int AIDiff;
        public int AIHunt;
        public int AITarget;
        public int AIAbility;

        public GamePlayer.EState prefAbility;
        /// <summary>
        /// Left out of serialization, so a deserialized copy starts at 0.
        /// </summary>
        [NonSerialized] public int firstPlayerIdx;

        /// <summary>
        /// Classic mode appends "_CLA", so commander "x" maps to fleet "x_CLA"; other modes use the
        /// commander id as it is.
        /// </summary>
        public string GetFleetId(string commanderId)
        {
            if (GameMode == EGameMode.Classic)
            {
                return commanderId + "_CLA";
            }
            else
            {
                return commanderId;
            }
        }
	}
}
