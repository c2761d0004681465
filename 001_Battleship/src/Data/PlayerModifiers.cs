using System;

namespace Battleship.Data
{
    /// <summary>
    /// Stores the player's commander, fleet, and arena preferences
    /// </summary>
    [Serializable]
    public struct PlayerModifiers
    {
        public string commanderId;
        public string fleetDesc;
        public string arenaDesc;

        public PlayerModifiers(string commanderId, string fleetDesc, string arenaDesc)
        {
            this.commanderId = commanderId;
            this.fleetDesc = fleetDesc;
            this.arenaDesc = arenaDesc;
        }
    }
}
