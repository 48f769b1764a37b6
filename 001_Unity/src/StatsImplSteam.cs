/*
 * Steam backend that keeps a local cache of registered stats in statValues, writes changes to both
 * the cache and Steam, and forwards achievement calls to SteamUserStats. Initialize registers the
 * Steam callbacks once, resets the cache and requests current stats. When the matching
 * UserStatsReceived callback arrives, Steam's values overwrite the cached ones, and until then
 * reads return the registration values. Setting an int stat also shows Steam's progress popup when
 * the value crosses one of that stat's step marks.
 */
using IndustryModel.Tool;
using UnityEngine;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;

public class StatsImplSteam : AbstractStatsImplementation
{
	/// <summary>
	/// Keeps repeated Initialize calls from creating a second set of callback handles.
	/// </summary>
	private bool eventsRegistered=false;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	protected Callback<UserStatsReceived_t> UserStatsReceived;

	public StatsImplSteam()
	{
	}

	public override void Initialize()
	{
		if (SteamWorks.Ready)
		{
			if (!eventsRegistered)
			{
				m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
				m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
				UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

				eventsRegistered = true;
			}
			// Runs on every Initialize and drops stats registered earlier, so registration has to
			// follow Initialize.
			InitStatValues();

			if (SteamUserStats.RequestCurrentStats())
			{
				Debug.Log ("STATS: SteamInterface startup successful, waiting for Stats!");
			}
			else
			{
				Debug.LogWarning ("STATS: SteamInterface startup successful, but requesting Current Stats failed!");
			}
		}
		else
		{
			Debug.LogError("SteamInterface startup failed!");
		}
	}

	private void InitStatValues()
	{
		statValues = new Dictionary<string, StatVal> ();
	}

    public override void AddStatValue(string id, StatVal sv)
    {
        statValues[id] = sv;
    }

	public override void AddStatValueStep(string id, uint steps, uint max, string aid)
	{
		// Throws KeyNotFoundException unless AddStatValue registered the id first.
		statValues[id].AddStep(steps, max, aid);
	}


	public override void SetStatInt( string id, int value )
	{
		if(statValues.ContainsKey(id))
		{
			StatVal sv = statValues[id];
			int oldval = sv.IntVal;
			// The cache is updated before the Steam call, so it keeps the new value even if
			// SetStat returns false.
			sv.IntVal = value;
			bool ret = SteamUserStats.SetStat(id,value);
			if( !ret)
			{
				Debug.LogWarning( "SteamUserStats.SetStat( " + id + ", " + value + " ) returned false (failed to set stat)");
			}
			if( sv.stepList != null)
			{
				// Step defs below the new value are skipped, and the first remaining def ends the
				// loop, so only that def can show progress; with defs added in ascending max
				// order, as OEStatsController adds them, that is the next unfinished achievement.
				foreach(StatVal.AchievementStepDef asd in sv.stepList )
				{
					if(asd.progressMax < value )
					{
						continue;
					}
					// Marks fall every progressMax / progressSteps below the max: 5 steps with max
					// 10000 gives 2000, 4000, 6000 and 8000, and going from 1500 to 2500 crosses
					// 2000 and shows 2500/10000 once.
					uint step = asd.progressMax / asd.progressSteps;
					for( uint i = step; i< asd.progressMax; i += step)
						{
						if(oldval < i && value >= i)
						{
							SteamUserStats.IndicateAchievementProgress( asd.achievement, (uint)value, asd.progressMax);
							Debug.Log("SISteam: Indicating Progress for " + asd.achievement + " (Statval " + id + "), progress " + value + " / " + asd.progressMax);
							break;
						}
					}
					break;
				}
			}
		}
		else
		{
			Debug.LogWarning("SISteam: Unknown Stat Value " + id);
		}
	}
	
	public override void SetStatFloat( string id, float value )
	{
		// No ContainsKey check here: an unregistered id throws, and StatsController catches and
		// logs the exception.
		statValues[id].FloatVal = value;
		SteamUserStats.SetStat(id,value);
	}
	
	public override int GetStatInt( string id )
	{
		if(statValues.ContainsKey(id))
		{
			return statValues[id].IntVal;
		}
		// Unregistered ids are read straight from Steam; a failed read throws, so the controller
		// logs it and returns 0.
		int result;
		if(!SteamUserStats.GetStat(id, out result))
		{
			throw new Exception ("SteamStats Int result for " + id + " returned false.");
		}
		return  result;
	}

	public override float GetStatFloat( string id )
	{
		if(statValues.ContainsKey(id))
		{
			return statValues[id].FloatVal;
		}
		float result;
		if(!SteamUserStats.GetStat(id, out result))
		{
			throw new Exception ("SteamStats Float result for " + id + " returned false.");
		}
		return  result;
	}
	
	public override void StoreStats()
	{
		Debug.Log ("STATS: Sending request to store updated stats.");
		SteamUserStats.StoreStats ();
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	// our data with those results now.
	//-----------------------------------------------------------------------------
	void OnUserStatsReceived (UserStatsReceived_t pCallback) {
		Debug.Log( "STATS userstatsreceived: value.GameID: " + pCallback.m_nGameID + "; Steamworks.SteamInterface.AppID: " + SteamWorks.AppID);
		Debug.Log("STATS userstatsreceived: value.Result: " + pCallback.m_eResult);
		// Callbacks for another game id are ignored.
		if ((ulong)pCallback.m_nGameID == SteamWorks.AppID)
		{
			if (pCallback.m_eResult != EResult.k_EResultOK)
			{
				Debug.LogError("STATS: Failed to download stats.");
				return;
			}

			int iValue;
			float fValue;

			// Only registered stats are refreshed, and a stat whose read fails keeps its cached
			// value.
			foreach(KeyValuePair<string, StatVal> kvp in statValues)
			{
				if(kvp.Value.isInt)
				{
					if(!SteamUserStats.GetStat(kvp.Key, out iValue))
					{
						Debug.LogWarning ("StatsSteam: Failed to read Int " + kvp.Key );
					}
					else
					{
						kvp.Value.IntVal = iValue;
					}
				}
				else
				{
					if(!SteamUserStats.GetStat(kvp.Key, out fValue))
					{
						Debug.LogWarning ("StatsSteam: Failed to read Float " + kvp.Key );
					}
					else
					{
						kvp.Value.FloatVal = fValue;
					}
				}
			}
		}
	}
	
	void OnUserStatsStored(UserStatsStored_t pCallback) 
	{
		if ((ulong)pCallback.m_nGameID == SteamWorks.AppID)
		{
			if (pCallback.m_eResult == EResult.k_EResultOK)
			{
				Debug.Log("STATS: Stats saved to the server successfully.");

			}
			else
			{
				Debug.LogWarning("Failed to save stats to the server: " + pCallback.m_eResult);
			}
		}
		else
		{
			Debug.LogWarning("STATS: Received Storestats confirmation for gameid " + pCallback.m_nGameID + " instead of " + SteamWorks.AppID + ".");
		}
	}

	void OnUserAchievementStored(UserAchievementStored_t pCallback) 
	{
		if ((ulong)pCallback.m_nGameID == SteamWorks.AppID)
		{
			Debug.Log ("Achievement Stored: " + pCallback.m_rgchAchievementName + " " + pCallback.m_nCurProgress + "/" + pCallback.m_nMaxProgress );
		}
	}
	
	public override bool SetAchievementUnlocked(string id)
	{
		bool result = SteamUserStats.SetAchievement(id);
		if(!result)
		{
			Debug.LogWarning("SetAchievement (" + id + ") result returned false.");
			return false;
		}
		// The unlock is pushed to the server right away rather than waiting for the next
		// StoreStats.
		SteamUserStats.StoreStats();
		return true;
	}
	
	public override bool IsAchievementUnlocked(string id)
	{
		bool pbAchieved = false;
		if(SteamUserStats.GetAchievement(id, ref pbAchieved))
		{
			return pbAchieved;
		}
		// A failed query counts as locked, so callers go on to try the unlock.
		return false;
	}

	public override void ShowAchievementProgress(string achid, int cur, int max)
	{
		SteamUserStats.IndicateAchievementProgress( achid,  (uint)cur, (uint)max);
	}
	
	public override void ClearStats()
	{
		// Passing true resets achievements as well as stats.
		SteamUserStats.ResetAllStats(true);
	}
}
