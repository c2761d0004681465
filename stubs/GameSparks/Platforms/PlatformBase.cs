// Stands in for GameSparks' GameSparks.Platforms namespace; the game only imports it.
namespace GameSparks.Platforms
{
    public abstract class PlatformBase
    {
    }
}
