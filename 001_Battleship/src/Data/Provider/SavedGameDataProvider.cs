/*
 * Implements IGameDataProvider with a Get that returns null, providing no game.
 */
namespace Battleship.Data.Provider
{
    public class SavedGameDataProvider : IGameDataProvider
    {
        public SavedGameDataProvider()
        {
        }

        public Game Get()
        {
            return null;
        }
    }
}
