/*
 * Wraps the scenario chosen for one game: either a shared base scenario looked up by ID, or a
 * custom one selected by the ID "custom". Settings, goals, scores and timeouts are read through
 * CurrentScenario. OnLoaded must run before the map queries: it marks this instance as active,
 * gives the game its own region map and ties each company to its map site. A score is the sum of
 * the scenario's Score entries.
 */
using System;
using System.Xml.Serialization;
using IndustryModel.Tool;
using IndustryModel.Setup;
using IndustryModel.Data;
using System.Linq;
using System.Collections.Generic;

namespace IndustryModel.Scenario
{
	[Serializable]
	public class GameScenario
	{
		[XmlIgnore]
		private BaseScenario sc;
		public BaseScenario customsc;  // the custom scenario... the choice is made by the scid..
		[XmlIgnore]
		private string scid;

		/// <summary>
		/// Setting a scenario always switches the ID to "custom", so later reads return the
		/// assigned object, not the looked-up one.
		/// </summary>
		[XmlIgnore]
		public BaseScenario CurrentScenario {
			get {
				if (scid == "custom") return customsc;
				return sc;
			}
			set {
				scid = "custom";
				customsc = value;
			}
		}

		public static GameScenario active; //currently active game scenario..

		/// <summary>
		/// For any ID but "custom" the setter also fetches the base scenario from the global data.
		/// An unknown ID only logs an error and leaves the previous base scenario in place.
		/// </summary>
		public string ScenarioID {
			get {
				return scid;
			}
			set {
				scid = value;
				if (scid != "custom")
				{
					if (BaseGameData.inst.scenario.ContainsKey(value))
					{
						sc = BaseGameData.inst.scenario[value];
					}
					else GlobalTools.LogError("Scenario: unknown scnearioid " + value);
				}
			}
		}
		/// <summary>
		/// Falls back to a fixed scene name, with a warning, when the scenario leaves its scene
		/// empty.
		/// </summary>
		public string Scene {
			get {
				string ret = CurrentScenario.Scene;
				if (String.IsNullOrEmpty(ret)) 
				{
					ret = "freeplay_kies01";
					GlobalTools.LogWarning("No scene defined for BaseScenario " + ScenarioID);
				}
				return ret;
			}
		}
		
		// This Gamescenario specific
		public SerializableStringDictionary<IndustryModel.Data.Region> worldmap;

		/// <summary>
		/// This and the next two bank values work without a scenario and then return fixed
		/// fallbacks.
		/// </summary>
		public float AccountBankWarning {
			get {
				if (CurrentScenario != null) {
					return CurrentScenario.AccountBankWarning;
				}
				return 0f;
			}
		}

		public float AccountBankShutdown {
			get {
				if (CurrentScenario != null) {
					return CurrentScenario.AccountBankShutdown;
				}
				return -1000000;
			}
		}

		public int AccountBankTimeout {
			get {
				if (CurrentScenario != null) {
					return CurrentScenario.AccountBankTimeout;
				}
				return 180;
			}
		}

		/// <summary>
		/// Each read builds a new array, but the Target objects in it are the scenario's own, so
		/// their state is shared with it.
		/// </summary>
		public Target[] Targets {
			get { return CurrentScenario.target.ToArray(); }
		}
		// The game's own copies of the scenario's game-over targets, so that a target met in one
		// game does not end the next game of the same scenario.
		[XmlIgnore]
		private Target[] gameovers;
		public Target[] Gameovers {
			get {
				if (gameovers == null)
					gameovers = CurrentScenario.gameover.Select(t => (Target)t.Clone()).ToArray();
				return gameovers;
			}
		}

		// NEW TIMEOUT STUFF
		public virtual bool HasTimeout()
		{
			// Game-over targets are searched before goals, and the first TimeElapsed found in
			// either list counts.
			foreach (Target g in CurrentScenario.gameover) if (g is TimeElapsed) return true;
			foreach (Target t in CurrentScenario.target) if (t is TimeElapsed) return true;
			return false;
		}
		public virtual DateTime GetTimeout()
		{
			// Uses the same search order as HasTimeout; with no TimeElapsed anywhere, the current
			// time is returned.
			foreach (Target g in CurrentScenario.gameover) if (g is TimeElapsed) return (g as TimeElapsed).by;
			foreach (Target t in CurrentScenario.target) if (t is TimeElapsed) return (t as TimeElapsed).by;
			return DateTime.Now;
		}

		public bool DepletingReserve {
			get {
				return (CurrentScenario != null && CurrentScenario.DepletingReserve);
			}
		}

		public float FixedTrend {
			get {
				return CurrentScenario.FixedTendency;
			}
		}

		public DateTime FixedTrendUntil {
			get {
				return CurrentScenario.FixedUntil;
			}
		}
			

		/// <summary>
		/// Adds each scenario Score's result for the company and logs one line per score plus the
		/// total. Example: scores giving 5 and 10 return 15.
		/// </summary>
		public int CalculateScore(MainCompany c, DateTime now, ScoreCalcType sctype)
		{
			int ret = 0;
			var sb = new System.Text.StringBuilder();
			
			foreach (Score s in CurrentScenario.score)
			{	
				int x = s.Calculate(c, now, sctype);
				sb.AppendFormat("Score {0} contributes {1}\n", s.ToString(), x);
				ret += x;
			}
			sb.AppendLine("Total Score: " + ret);
			GlobalTools.LogInfo(sb.ToString());
			return ret;
		}
		
		public GameScenario ()
		{
			customsc = null;
		}
		
		public string Caption
		{
			get { return "scenario_" + ScenarioID ; }
		}
		
		/// <summary>
		/// Gives the same sum as CalculateScore for any company, logged under the company's name
		/// without a total line.
		/// </summary>
		public int GetScore(Company cc, DateTime dt, ScoreCalcType sctype) 
		{
			int ret = 0;
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("Calculating Score for Company " + cc.name);
			
			foreach (Score s in CurrentScenario.score)
			{	
				int x = s.Calculate(cc, dt, sctype);
				ret += x;
				sb.AppendLine("Score " + s.ToString() + " contributes " + x.ToString());
			}
			
			GlobalTools.LogInfo(sb.ToString());
			return ret;
		}

		public string Description {
			get { return "scenario_" + ScenarioID + "_desc"; }
		}
		
		/// <summary>
		/// Main companies are skipped. Every other company's site is found by ID inside its region
		/// and marked with that company as owner and with its player name. An unknown region logs a
		/// warning and a missing site logs an error; both leave that company unlinked.
		/// </summary>
		private void LinkWorldmapToCompanies(Game game)
		{
			foreach (Company c in game.companies)
			{
				if (c as MainCompany != null) continue;
				string reg = c.site.Region;
				if (String.IsNullOrEmpty(reg) || !worldmap.ContainsKey(reg)) 
				{
					GlobalTools.LogWarning("GameScenario: Unknown site region '"+reg+"' for Company " + c.name);
					continue;
				}
				MapSite[] sites = worldmap[reg].sites;
				bool found = false;
				for (int i = 0; i < sites.Length; ++i)
				{
					if (sites[i].ID != c.site.ID) continue;
					found = true;
					sites[i].Owner = c;
					sites[i].OwnedBy = c.PlayerName;
					break;
				}
				if (!found)
				{
					GlobalTools.LogError("GameScenario: Company Site " + c.site.ToString() + " for Company " + c.name + " not found!");
				}
			}
		}
		
		/// <summary>
		/// The map copy is made only when no map came with the loaded data, so a stored map keeps
		/// its ownership. Linking runs either way.
		/// </summary>
		internal void OnLoaded(Game game)
		{
			GameScenario.active = this;
			// create copy of worldmap:
			if (worldmap == null || worldmap.Count == 0) 
			{
				worldmap = new SerializableStringDictionary<Region>();
				foreach (KeyValuePair<string, Region> r in CurrentScenario.worldmap) 
				{
					worldmap.Add(r.Key, r.Value.Clone());
				}
			}
			// link with current companies
			LinkWorldmapToCompanies(game);
		}
		
		/// <summary>
		/// Needs worldmap built by OnLoaded and the company's region present in it, since the
		/// indexer throws otherwise. Returns null when the company owns no site there.
		/// </summary>
		public MapSite MapsiteForCompany(Company cc)
		{	
			string reg = cc.site.Region;
			Region r = worldmap[reg];
			MapSite ret = null;
			// find out if the company has claimed a mapsite in the region
			foreach (MapSite s in r.sites)
			{
				if (s.Owner == cc)
				{
					ret = s;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Without worldmap the scenario's base multipliers are used. With it, region percentages
		/// become factors, e.g. a ConstructionPerc of 120 gives 1.2. Safety and maintenance apply
		/// only when production is false; unknown regions and other resources give 1.
		/// </summary>
		public float GetRegionMultiplier(Resource which, string region, bool production = true) 
		{
			if (worldmap == null) 
			{
				return CurrentScenario.GetBaseRegionMultiplier(which, region, production);
			}	
			Region r;
			if (!worldmap.TryGetValue(region, out r)) return 1f;
			switch (which)
			{
				case Resource.constructionTime:
					return r.ConstructionPerc / 100f;
				case Resource.buyCost:
					return r.PricePerc / 100f;
				case Resource.safety:
					if (production) return 1f;
					return r.SafetyPerc / 100f;
				case Resource.maint:
					if (production) return 1f;
					return r.MaintPerc / 100f;
				default:
					return 1f;
					
			}
		}
	}
}
