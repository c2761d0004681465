/*
 * Shows mission strings from MissionSystem in a fixed set of Text fields, filling them once in
 * Start and again on each DebugMissionUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship;

namespace Battleship.Missions
{
	public class DebugMissionContainer : MonoBehaviour
	{
	    public Text[] missions;

	    private void Start()
	    {
	        FENLEREN.Singleton<MissionSystem>.Instance.DebugMissionUpdate += _UpdateMissions;
	        _UpdateMissions(FENLEREN.Singleton<MissionSystem>.Instance.GetMissionsStrArr());
	    }

	    /// <summary>
	    /// Each string is split on '#': the part before goes to the Text and the part after to the
	    /// Text on its first child; args needs at least as many entries as missions.
	    /// </summary>
	    private void _UpdateMissions(string[] args)
	    {
	        FENLEREN.Debugging.M.Log("Debug Missions", "_UpdateMissions " + args.Length);
	        for (var i = 0; i < missions.Length; i++)
	        {
	            var m = args[i];
	            var parts = m.Split('#');
	            missions[i].text = parts[0];
	            missions[i].transform.GetChild(0).GetComponent<Text>().text = parts[1];
	        }
	    }

	}

}
