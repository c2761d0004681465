// Stands in for GameSparks' GameSparks.RT namespace (real-time sessions); the game only imports it.
namespace GameSparks.RT
{
    public interface IRTSession
    {
    }
}
