namespace Battleship.Data
{
    /// <summary>
    /// How a match is found. VsAI is solo play against the computer (also the fake online match,
    /// which the AI plays).
    /// </summary>
    public enum EVariation
    {
        VsAI,
        Matchmaking,
        InviteFriend
    }
}
