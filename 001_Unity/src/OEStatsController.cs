/*
 * Game-specific achievement logic built on StatsController. Initialize lets the base pick a
 * backend, then registers two cumulative stats with their progress thresholds. The Check methods
 * receive company state or messages and decide which achievements to unlock. Unlocks go through
 * the overridden SetAchievementUnlocked, which asks the backend, logs, and posts a message to
 * GlobQueue, so SetGlobQueue has to be called before an unlock can post. Cumulative stats are
 * read, increased, compared with every threshold and written back with an immediate store.
 */
using UnityEngine;
using System;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Unit;
using IndustryModel.Scenario;
using System.Collections.Generic;
using System.Linq;

public class OEStatsController : StatsController
{
	/// <summary>
	/// Maps an achievement id to the unit ids that must all be present among the HQ units to earn
	/// it.
	/// </summary>
	Dictionary<string, string[]> headquarterBuildingAchievements;
	/// <summary>
	/// These two maps go from a cumulative threshold to an achievement id; every key at or below
	/// the running total is unlocked, and already unlocked ones are skipped inside
	/// SetAchievementUnlocked.
	/// </summary>
	Dictionary<int, string> contractFulfilledAchievements;
	Dictionary<int, string> oilExtractedAchievements;

	public OEStatsController()
	{
		headquarterBuildingAchievements = new Dictionary<string, string[]> ();
		headquarterBuildingAchievements.Add ("hq_geologie", new string[] { "coll_office", "col_lab" });
		headquarterBuildingAchievements.Add ("hq_labor", new string[] { "maint_lab", "maint_office" });
		headquarterBuildingAchievements.Add ("hq_schulung", new string[] { "safety_edu", "safety_sec" });
		headquarterBuildingAchievements.Add ("hq_forschung", new string[] { "ref_research", "ref_university" });
		headquarterBuildingAchievements.Add ("hq_werkstoff", new string[] { "store_research" });
		headquarterBuildingAchievements.Add ("hq_lobby", new string[] { "op_lobby" });
		headquarterBuildingAchievements.Add ("hq_kooperationsbuero", new string[] { "log_coop" });
		headquarterBuildingAchievements.Add ("hq_planbau", new string[] { "const_plan", "const_build" });
		headquarterBuildingAchievements.Add ("hq_buchhaltung", new string[] { "buy_acc", "buy_bid" });

		contractFulfilledAchievements = new Dictionary<int, string> ();
		contractFulfilledAchievements.Add (1000, "contract_2");
		contractFulfilledAchievements.Add (10000, "contract_3");
		contractFulfilledAchievements.Add (100000, "contract_4");
		contractFulfilledAchievements.Add (1000000, "contract_5");

		oilExtractedAchievements = new Dictionary<int, string> ();
		oilExtractedAchievements.Add (10000, "oilex_1");
		oilExtractedAchievements.Add (100000, "oilex_2");
		oilExtractedAchievements.Add (500000, "oilex_3");
		oilExtractedAchievements.Add (1000000, "oilex_4");
		oilExtractedAchievements.Add (10000000, "oilex_5");
		oilExtractedAchievements.Add (50000000, "oilex_6");
	}


	MessageQueue GlobQueue
	{
		get;
		set;
	}


	public override void Initialize ()
	{
		// Must run first because it creates the backend, and the Steam backend resets its stat
		// cache there; each AddStatValueStep below also needs its AddStatValue to have run before
		// it.
		base.Initialize();
		// Five steps with a max of 10000 means progress is shown every 2000 (10000 / 5) on the way
		// to oilex_1.
		StatsImplementation.AddStatValue("oil_extracted", new AbstractStatsImplementation.StatVal(0,5, 10000, "oilex_1") );
		StatsImplementation.AddStatValueStep("oil_extracted", 5, 100000, "oilex_2");
		StatsImplementation.AddStatValueStep("oil_extracted", 5, 500000, "oilex_3");
		StatsImplementation.AddStatValueStep("oil_extracted", 5, 1000000, "oilex_4");
		StatsImplementation.AddStatValueStep("oil_extracted", 5,10000000, "oilex_5");
		StatsImplementation.AddStatValueStep("oil_extracted", 5, 50000000, "oilex_6");

		StatsImplementation.AddStatValue("contracts_fulfilled", new AbstractStatsImplementation.StatVal(0, 5, 1000, "contract_2"));
		StatsImplementation.AddStatValueStep("contracts_fulfilled", 5, 10000, "contract_3");
		StatsImplementation.AddStatValueStep("contracts_fulfilled", 5, 100000, "contract_4");
		StatsImplementation.AddStatValueStep("contracts_fulfilled", 5, 1000000, "contract_5");
	}

	public override void HandleGameover (GameOverInfo nfo, GameScenario s, int score)
	{
	}

	public void SetGlobQueue(MessageQueue mq)
	{
		GlobQueue = mq;
	}

	void SendAchievementMessage(string achid)
	{
		DateTime t = TimeController.inst.CurrentTime;
		Message achievem = new Message (t, 1, "msg_achievementunlocked", Message.Area.achievement, 180);
		// The message data carries the key built from the id, e.g. "ach_oilex_1_name" for oilex_1,
		// while detail carries the raw id.
		achievem.data = new object[]{"ach_" + achid + "_name"};
		achievem.detail = achid;
		// If SetGlobQueue was never called this throws, and the exception is caught and logged by
		// SetAchievementUnlocked.
		GlobQueue.AddMessage (t, achievem);
	}

	public override void SetAchievementUnlocked (string id)
	{
		try
		{
			// Unlike the base version, the backend's return value is checked, and the message is
			// posted only after a successful unlock.
			if(!StatsImplementation.IsAchievementUnlocked( id))
			{
				if(StatsImplementation.SetAchievementUnlocked(id))
				{
					Log("SetAchievementUnlocked '" + id + "'.", true, false);
					SendAchievementMessage (id);
				}
				else
				{
					LogError("Failed unlocking achievement " + id);
				}
			}
		}
		catch(Exception ex)
		{
			string msg = "Failed to set achievement '" + id + "'. Exception: " + ex.Message + "\n" + ex.StackTrace;
			LogError(msg, true, true);
		}
	}


	
	public void CheckHQAchievement(MainCompany HQ)
	{

		foreach (KeyValuePair<string, string[]> bldAndBlds in headquarterBuildingAchievements)
		{
			string achik = bldAndBlds.Key;
			bool hqSet = true;
			foreach (string bldid in bldAndBlds.Value)
			{
				// One missing unit id is enough to fail the set; e.g. hq_geologie needs both
				// coll_office and col_lab among the units.
				if (HQ.units.Where (u => u.UnitID == bldid).Count () == 0)
				{
					hqSet = false;
					break;
				}
			}
			if (hqSet  && !StatsImplementation.IsAchievementUnlocked (achik))
			{
				SetAchievementUnlocked (achik);
			}
		}
	}

	public void CheckFieldAchievement(Message m, Company c)
	{

		float sum_maintenance = c.GetMaintSum( Resource.maint, true, true, true );
		float sum_safety = c.GetSum( Resource.safety, false, true, false, true);

		// Maintenance needs full coverage and safety only 95%, and each also needs a negative sum
		// from the company.
		if (c.MaintenanceCoverage >= 1.0f && sum_maintenance < 0)
		{
			SetAchievementUnlocked("maint");
		}
		if (c.SafetyCoverage >= 0.95f && sum_safety < 0)
		{
			SetAchievementUnlocked("safety");
		}

		if(m.area == Message.Area.safety)
		{
			SetAchievementUnlocked ("accident");
			// Safety messages are expected to carry at least two stringdata entries, with the
			// accident kind at index 1.
			if(m.stringdata[1] == "acc_fatal")
			{
				SetAchievementUnlocked ("accident_deadly");
			}
		}

		if(m.area == Message.Area.machine)
		{
			if(m.detail == "breakdown")
			{
				SetAchievementUnlocked ("maint_case");
			}
		if(m.detail == "destroyed")
			{
				SetAchievementUnlocked ("maint_destruct");
			}
		}

		if (m.area == Message.Area.contract && m.detail == "completed")
		{
			SetAchievementUnlocked("contract_1");
			int contracts_sum = GetStatInt( "contracts_fulfilled");
			// detaildata must be an object[] whose first item is a boxed float, or the unboxing
			// cast throws; e.g. a stored 900 plus 250.4 rounds to 1150, which unlocks contract_2.
			contracts_sum += Mathf.RoundToInt((float)((object[]) m.detaildata)[0]);
			foreach(int vs in contractFulfilledAchievements.Keys)
			{
				if(vs <= contracts_sum )
				{
					SetAchievementUnlocked (contractFulfilledAchievements[vs]);
				}
			}
			// Written after the unlocks with the default store flag, so each completed contract
			// triggers a backend store.
			SetStatInt("contracts_fulfilled", contracts_sum);
		}
	}

	public void CheckExtractionAchievement(MainCompany hq)
	{
		// In network games the extraction stat is neither changed nor checked.
		if (NetworkTools.IsNetworkGame)
		{
			return;
		}
		int oilex_sum = GetStatInt( "oil_extracted");

		foreach(Company child in hq.children)
		{
			// Each child's amount is floored and added to the stored total: a stored 9000 plus
			// children at 600.7 and 500.2 gives 10100, which unlocks oilex_1.
			oilex_sum += Mathf.FloorToInt( (float)child.GetExtractedAmount());
		}
		foreach (int vss in oilExtractedAchievements.Keys)
		{
			if(vss <= oilex_sum)
			{
				SetAchievementUnlocked (oilExtractedAchievements[vss]);
			}
		}

		SetStatInt("oil_extracted", oilex_sum);
	}

}
