/*
 * Backend-neutral front for stats and achievements. Initialize chooses the Steam backend when
 * SteamWorks is ready and the empty one otherwise, then initializes it, and other calls forward to
 * that backend. Most calls catch backend exceptions and log them, so a failed read gives 0 instead
 * of throwing, and setters store at once unless store is false. Initialize must run before any
 * other call, since StatsImplementation stays null until then.
 */
using UnityEngine;
using System;
using IndustryModel.Tool;
using IndustryModel.Scenario;
using IndustryModel.Data;


public class StatsController
{

	protected AbstractStatsImplementation StatsImplementation
	{
		get;
		set;
	}

	public StatsController()
	{
	}

	public virtual void Initialize()
	{
		// The empty backend is assigned first so the property holds a backend on either branch.
		StatsImplementation = new StatsImplEmpty();
		if(SteamWorks.Ready)
		{
			Log("STATS: Initializing Steam Interface", true, false);
			StatsImplementation = new StatsImplSteam();
		}
		else
		{
			Log("STATS: Initializing Empty Interface", true, false);
		}
		StatsImplementation.Initialize();
	}

	public virtual void ClearStats()
	{
		StatsImplementation.ClearStats();
	}

	public virtual void HandleGameover (GameOverInfo nfo, GameScenario s, int score)
	{
	}

	public virtual void SetStatInt( string id, int value, bool store = true )
	{
		try
		{
			StatsImplementation.SetStatInt( id, value);
			if(store)
			{
				StatsImplementation.StoreStats();
			}
		}
		catch (Exception ex)
		{
			string msg = "Failed to set int stat '" + id + "' with value '" + value + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
		}
	}

	public virtual void SetStatFloat( string id, float value, bool store = true )
	{
		try
		{
			StatsImplementation.SetStatFloat( id, value);
			if(store)
			{
				StatsImplementation.StoreStats();
			}
		}
		catch (Exception ex)
		{
			string msg = "Failed to set float stat '" + id + "' with value '" + value + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
		}
	}

	public virtual int IncrementStatInt( string id, int increment = 1, bool store = true)
	{
		// A failed read yields 0, so the increment then starts from 0.
		int current_stat_value = GetStatInt(id);
		if(increment == 0)
		{
			Debug.LogWarning("increment == 0. Not performing int increment.");
			return current_stat_value;
		}
		try
		{
			// The base SetStatInt catches its own backend errors, so this returns the summed value
			// even when the set fails inside it.
			SetStatInt( id, current_stat_value + increment, store );
			return current_stat_value + increment;
		}
		catch (Exception ex)
		{
			string msg = "Failed to increment int stat '" + id + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
			return 0;		// assume at least 0 on failure, because that's what we assume for Unknown stats as well.
		}
	}

	public virtual float IncrementStatFloat( string id, float increment, bool store = true)
	{
		float current_stat_value = GetStatFloat(id);
		if(increment == 0F)
		{
			Debug.LogWarning("increment == 0F. Not performing float increment.");
			return current_stat_value;
		}
        
		try
		{
			
			SetStatFloat(id, current_stat_value + increment, store);
			return current_stat_value + increment;
		}
		catch (Exception ex)
		{
			string msg = "Failed to increment float stat '" + id + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
			return current_stat_value;
		}
	}

	public virtual int GetStatInt( string id )
	{
		int result = 0;
		try
		{
			result = StatsImplementation.GetStatInt( id);
		}
		catch (Exception ex)
		{
			string msg = "Failed to get int stat '" + id + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
		}
		return result;
	}

	public virtual float GetStatFloat( string id )
	{
		float result = 0F;
		try
		{
			result = StatsImplementation.GetStatFloat( id);
		}
		catch (Exception ex)
		{
			string msg = "Failed to get float stat '" + id + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
		}
		return result;
	}

	public virtual void SetAchievementUnlocked(string id)
	{
		try
		{
			if(!StatsImplementation.IsAchievementUnlocked( id))
			{
				// The backend's result is not checked here; the log line follows any call that
				// returns without throwing.
				StatsImplementation.SetAchievementUnlocked(id);
				Log("SetAchievementUnlocked '" + id + "'.", true, false);
			}
		}
		catch(Exception ex)
		{
			string msg = "Failed to set achievement '" + id + "'. Exception: " + ex.ToString();
			LogError(msg, true, true);
		}
	}

	public virtual void ShowAchievementProgress(string id, int cur, int max)
	{
		StatsImplementation.ShowAchievementProgress(id, cur, max);
	}

	protected virtual void CommunicateProgress( string ach, int interval, int max, int vcount)
    {
        // Progress shows only on exact multiples of interval below max: with interval 100 and max
        // 1000 it shows at 300 but not at 350 or 1000.
        if(vcount > 0 && vcount % interval == 0  && vcount < max)
        {
            StatsImplementation.ShowAchievementProgress( ach, vcount, max);
        }
    }
    
    protected virtual void CommunicateProgress(string ach, int interval, int max, float floatVal)
    {
        // Floors first, so 299.9 counts as 299.
        CommunicateProgress(ach, interval, max,  Mathf.FloorToInt(floatVal));
    }


	protected virtual void LogError(string message, bool logMCP = true, bool logUnity = true)
	{
		if(logMCP)
		{
			GlobalTools.LogError(message);
		}
		if(logUnity)
		{
			Debug.LogError(message);
		}
	}

	protected virtual void Log(string message, bool logMCP = true, bool logUnity = false)
	{
		if(logMCP)
		{
			GlobalTools.LogInfo(message);
		}
		if(logUnity)
		{
			Debug.Log(message);
		}
	}

	protected virtual bool PlayerPrefsGetBool( string key )
	{
		// A missing key reads as 0 and so as false; only a stored 1 reads as true.
		bool returnVal = (PlayerPrefs.GetInt( key, 0) == 1 ? true : false);					
		return returnVal;
	}

	protected virtual void PlayerPrefsSetBool( string key, bool value )
	{
		int i = (value == true ? 1 : 0);
		PlayerPrefs.SetInt( key, i);
	}

	public virtual void CompleteTestRun()
	{
	}

	public virtual void StatsTestRun()
	{
		// Only forces a store of whatever the backend currently holds.
		StatsImplementation.StoreStats();
	}

}
