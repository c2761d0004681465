/*
 * A mission condition, checked against the mission stats and the mission's property wrapper.
 */
namespace Battleship.Missions
{
    public interface IMissionRule
    {
        bool Check(MissionStats stats, MissionPropertiesWrapper args);
    }
}
