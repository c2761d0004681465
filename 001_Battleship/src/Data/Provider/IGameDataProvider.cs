/*
 * Supplies a Game object to its callers through its one Get method.
 */
namespace Battleship.Data.Provider
{
    public interface IGameDataProvider
    {
        Game Get();
    }
}
