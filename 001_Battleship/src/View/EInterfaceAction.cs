namespace Battleship.View
{
    /// <summary>
    /// The actions the player's buttons stand for; a button is named after its value.
    /// The special abilities lie between FirstStrike and MultipleShot, which UIPlayerInterface walks in order.
    /// </summary>
    public enum EInterfaceAction
    {
        SingleShot,
        Sonar,
        Bomb,
        Mine,
        FirstStrike,
        AirStrike,
        Torpedo,
        Projectiles,
        Salvo,
        SurgicalStrike,
        Radar,
        Shield,
        Corvus,
        Jammer,
        GuidedProjectiles,
        NearMissDetector,
        Decoy,
        Bombardment,
        Archers,
        MoveShip,
        MultipleShot,
        EndTurn
    }
}
