/*
 * Mission record holding a key, a reward pool and progress; the counting is left to a
 * MissionObjective subclass created by reflection from the key's name. UpdateMission passes a
 * game's stats to the objective, which returns the new progress, and reports whether the target is
 * reached. m_Objective is not serialized, so a deserialized Mission needs InitObjective before
 * anything reads it.
 */
using System;
using UnityEngine;

namespace Battleship.Missions
{
	[Serializable]
	public class Mission
	{
	    [SerializeField]
	    protected EMission m_Key;
	    [SerializeField]
	    protected int m_Pool;
	    [SerializeField]
	    protected int m_CurrentValue;
	    [SerializeField]
	    protected MissionPropertiesWrapper m_Props;

	    protected MissionObjective m_Objective;

	    public EMission key
	    {
	        get
	        {
	            return m_Key;
	        }
	    }

	    public int starsReward
	    {
	        get
	        {
	            // Pool index maps to stars: 0 gives 1, 1 gives 2, 2 gives 3.
	            return StarsRewards[m_Pool];
	        }
	    }

	    public string ObjectiveDescription
	    {
	        get
	        {
	            return m_Objective.ToString();
	        }
	    }

	    public MissionPropertiesWrapper MissionProps
	    {
	        get
	        {
	            return m_Props;
	        }
	    }

	    public int currentValue
	    {
	        get
	        {
	            return m_CurrentValue;
	        }
	    }

	    public int targetValue
	    {
	        get
	        {
	            return m_Objective.targetValue;
	        }
	    }

	    private static readonly float[] MissionPoolsProb = { .6f, .3f, .1f };
	    private static readonly int[] StarsRewards = { 1, 2, 3 };

	    public Mission(EMission key, int pool, int savedValue = 0)
	    {
	        m_Key = key;
	        m_Pool = pool;
	        m_CurrentValue = savedValue;
	        m_Props = new MissionPropertiesWrapper();

	        InitObjective();
	    }

	    /// <summary>
	    /// The objective class must be named exactly after the enum value in Battleship.Missions
	    /// and take (key, pool, props, current value); the objective may then change the pool,
	    /// which also changes starsReward.
	    /// </summary>
	    public void InitObjective()
	    {
	        var n = "Battleship.Missions." + m_Key;
	        var t = Type.GetType(n);


	        m_Objective = Activator.CreateInstance(t, new object[] { m_Key, m_Pool, m_Props, m_CurrentValue }) as MissionObjective;

            m_Pool = m_Objective.revisedPool;
            FENLEREN.Debugging.M.Log("Mission", m_Key + " Create Mission Objective: " + n + " with progress: " + m_CurrentValue + "/" + m_Objective.targetValue);
	    }

	    /// <summary>
	    /// Null stats leave progress unchanged and only recheck completion.
	    /// </summary>
	    public bool UpdateMission(MissionStats stats)
	    {
	        if (stats != null)
	        {
	            m_CurrentValue = m_Objective.UpdateMission(stats);
	        }

	        return m_CurrentValue >= m_Objective.targetValue;
	    }

	    public static Mission CreateMission(EMission key, int pool)
	    {
	        // None and Count are not missions, so they give null.
	        if (key != EMission.None && key != EMission.Count)
	        {
	            var m = new Mission(key, pool);
	            return m;
	        }
	        return null;
	    }

	    /// <summary>
	    /// Picks a pool from the cumulative weights .6, .3, .1: a roll of 0.75 passes 0.6, falls
	    /// under 0.9 and returns pool 1; a roll not below the total returns the last pool, 2.
	    /// </summary>
	    private static int _GetRandomPool()
	    {
	        var random = UnityEngine.Random.Range(0f, 1f);

	        var p = 0f;
	        var pool = 0;

	        for (int i = 0; i < MissionPoolsProb.Length; ++i)
	        {
	            p += MissionPoolsProb[i];
	            if (random < p)
	            {
	                return i;
	            }
	            pool = i;
	        }
	        return pool;

	    }

	    public string Description()
	    {
	        var key = m_Key.ToString();
	        //Filter the mission key to remove the Mission suffix


	        if (key.Length > 7)
	            key = key.Substring(0, key.Length - 7);

	        // Progress 2 of 5 in pool 0 gives "2/5#stars: 1"; DebugMissionContainer splits the
	        // text at the '#'.
	        var desc = m_CurrentValue + "/" + m_Objective.targetValue + "#stars: " + starsReward;

	        return key + ": " + desc;
	    }

	}
}
