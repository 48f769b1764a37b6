/*
 * Backend used when Steam is not ready: each call only logs through Debug.Log when logCalls is
 * true, stat reads give 0, and nothing is registered or kept.
 */
using UnityEngine;

public class StatsImplEmpty : AbstractStatsImplementation
{
	/// <summary>
	/// Off by default, so this backend stays silent unless a caller sets it.
	/// </summary>
	public bool logCalls = false;

	public StatsImplEmpty()
	{
	}

	public override void Initialize()
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.Initialize()");
		}
	}

	public override void SetStatInt( string id, int value )
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.SetStatInt()");
		}
	}
	public override void SetStatFloat( string id, float value )
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.SetStatFloat()");
		}
	}
	
	public override void ClearStats()
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.ClearStats()");
		}
	}
	
	public override int GetStatInt( string id )
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.GetStatInt()");
		}
		// Always 0, so OEStatsController's cumulative totals start again from 0 on every check.
		return 0;
	}
	public override float GetStatFloat( string id )
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.GetStatFloat()");
		}
		return 0F;
	}
	
	public override void StoreStats()
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.StoreStats()");
		}
	}
	
	public override bool SetAchievementUnlocked(string id)
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.SetAchievementUnlocked()");
		}
        // Reports success without recording anything.
        return true;
	}
	
	public override bool IsAchievementUnlocked(string id)
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.IsAchievementUnlocked()");
		}
		// Every achievement reads as already unlocked, so the controllers' SetAchievementUnlocked
		// never reaches the unlock call and CheckHQAchievement skips every entry.
		return true;
	}

	public override void ShowAchievementProgress(string achid, int cur, int max)
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.ShowAchievementProgress()");
		}
	}
	
	public override void AddStatValueStep(string id, uint steps, uint max, string aid)
	{
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.AddStatValueStep()");
		}
	}
    
    public override void AddStatValue( string id, StatVal sv)
    {
		if(logCalls)
		{
			Debug.Log("StatsImplEmpty.AddStatValue( " + id + " )");
		}
    }

}
