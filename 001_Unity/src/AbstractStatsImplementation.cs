/*
 * Defines the contract every stats backend implements: int and float stats keyed by string id,
 * storing, clearing, unlocking and querying achievements, and showing progress. It also defines
 * StatVal, a cached stat value that can carry achievement progress steps. Backends keep StatVal
 * entries in statValues. A stat is registered with AddStatValue before AddStatValueStep adds
 * further step definitions to it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class AbstractStatsImplementation
{

	/// <summary>
	/// Cache of registered stats keyed by stat id; nothing here creates it, so each backend that
	/// uses it must build the dictionary itself.
	/// </summary>
	protected Dictionary<string, StatVal> statValues;

	public abstract void Initialize();

	public abstract void AddStatValue(string id, StatVal sv);
	public abstract void AddStatValueStep(string id, UInt32 steps, UInt32 max, string aid);

	public abstract void SetStatInt( string id, int value );
	public abstract void SetStatFloat( string id, float value );
	
	public abstract int GetStatInt( string id );
	public abstract float GetStatFloat( string id );
	
	public abstract void StoreStats();
	public abstract void ClearStats();
	
	public abstract bool SetAchievementUnlocked(string id);
	
	public abstract bool IsAchievementUnlocked(string id);
	
	public abstract void ShowAchievementProgress(string achid, int cur, int max);

	public class StatVal
	{
		/// <summary>
		/// Both kinds are held as a float; isInt decides which accessor pair is valid, and the
		/// other pair throws NotImplementedException.
		/// </summary>
		private float _value;
		public bool isInt;
		public struct	AchievementStepDef
		{
			public UInt32 progressSteps;
			public UInt32 progressMax;
			public string achievement;
		}		
		public List<AchievementStepDef> stepList;
		
		/// <summary>
		/// Only a positive steps count creates stepList with a first entry; with the default
		/// arguments stepList stays null until AddStep is called.
		/// </summary>
		public StatVal(int val, UInt32 steps = 0, UInt32 max = 0, string aid = "")
		{
			isInt=true;
			_value = val;
			if(steps > 0 )
			{
				stepList = new List<AchievementStepDef>();
				stepList.Add(new AchievementStepDef()
                {
                    progressSteps = steps,
                    progressMax = max,
                    achievement = aid
                });
			}
		}
		public StatVal(float val)
		{
			isInt = false;
			_value = val;
		}

		public void AddStep(UInt32 steps, UInt32 max, string aid)
		{
			if(stepList == null )
				stepList = new List<AchievementStepDef>();
			stepList.Add(new AchievementStepDef()
			{
				progressSteps = steps,
				progressMax = max,
				achievement = aid
			});
		}

		public int IntVal
		{
			get
			{
				if(isInt)
				{
					return Mathf.FloorToInt(_value);
				}
				throw new NotImplementedException();
			}
			set
			{
				if(isInt)
				{
					_value = value;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
		}
		public float FloatVal
		{
			get
			{
				if(!isInt)
				{
					return _value;
				}
				throw new NotImplementedException();
			}
			set
			{
				if(!isInt)
				{
					_value = value;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
		}
	}
}
