using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
	/// <summary>
	/// Map site with purchase and survey prices, and survey levels and estimates kept per player
	/// name.
	/// </summary>
	public class MapSite : Site
	{
		/// <summary>
		/// Buying price if result of InitializeSite
		/// </summary>
		public float BuyPrice;

		/// <summary>
		/// Cost of Surveys per level
		/// </summary>
		public float[] SurveyCost;

		/// <summary>
		/// Who owns the site in projectname?
		/// </summary>
		public string OwnedBy;

        /// <summary>
        /// the player's survey levels
        /// </summary>
		public SerializableStringDictionary<int> PlayerSurveyLevel;

		/// <summary>
		/// The player's survey data; what the player thinks the oilfield contains if explored
		/// </summary>
        [Serializable]
        public struct SurveyData { public float SurveyMin; public float SurveyMax; }
        public SerializableStringDictionary<SurveyData> PlayerSurveyData;

		//Helpers
		private string lastplayer;
		
		//Accessors for single survey data
		public float SurveyMin
		{
			get
			{
				// These accessors read the player last passed to GetSurveyLevel. Before that call,
				// or for an unknown player, they return 0.
				if (!string.IsNullOrEmpty(lastplayer) && PlayerSurveyData.ContainsKey(lastplayer)) return PlayerSurveyData[lastplayer].SurveyMin;
				else return 0f; 
			}
			set
			{
				// A value of 0 is ignored. Writes only happen in a local game with an HQ, and go
				// to the HQ player's entry. SurveyData is a struct, so the copy is changed and
				// then written back.
				if (value != 0f)
				{
					if (!NetworkTools.IsNetworkGame && GameControl.inst != null && GameControl.inst.game != null && GameControl.inst.game.HQ != null)
					{
						string p = GameControl.inst.game.HQ.PlayerName;
						SurveyData tsvd;
						if (PlayerSurveyData.ContainsKey(p)) tsvd = PlayerSurveyData[p];
						else tsvd = new SurveyData();
						tsvd.SurveyMin = value;
						PlayerSurveyData[p] = tsvd;
					}
				}
			}
		}

		public float SurveyMax
		{
			get
			{
				if (!string.IsNullOrEmpty(lastplayer) && PlayerSurveyData.ContainsKey(lastplayer)) return PlayerSurveyData[lastplayer].SurveyMax;
				else return 0f;
			}
			set
			{
				if (value != 0f)
				{
					if (!NetworkTools.IsNetworkGame && GameControl.inst != null && GameControl.inst.game != null && GameControl.inst.game.HQ != null)
					{
						string p = GameControl.inst.game.HQ.PlayerName;
						SurveyData tsvd;
						if (PlayerSurveyData.ContainsKey(p)) tsvd = PlayerSurveyData[p];
						else tsvd = new SurveyData();
						tsvd.SurveyMax = value;
						PlayerSurveyData[p] = tsvd;
					}
				}
			}
		}

		public bool occupied
		{
			get { return !string.IsNullOrEmpty(OwnedBy); }
		}

		/// <summary>
		/// Reference to the company
		/// </summary>
        [NonSerialized][XmlIgnore]
		public Company Owner;

		/// <summary>
		/// Constructor
		/// </summary>
		public MapSite()
			: base()
		{
			BuyPrice = 5000000f;
			SurveyCost = new float[3] { 1000000f, 3000000f, 5000000f };
			OwnedBy = "";
			PlayerSurveyLevel = new SerializableStringDictionary<int>();
			PlayerSurveyData = new SerializableStringDictionary<SurveyData>();
		}

		/// <summary>
		/// Initializes a new site for a new game
		/// </summary>
		/// <param name="possibleScenes"></param>
		/// <param name="depositmult"></param>
		public void InitializeSite(string[] possibleScenes, float depositmult = 1f, float yielddelta = 0f)
		{
			base.InitializeSite(yielddelta);
			//Buy price
            BuyPrice = 1000000f * GlobalTools.RandGen.Next(2, 10) - (ObstacleCount * 100000f);
			InitialReserve = commodity.reserve.ClampStepped(commodity.reserve.GetStepped() * depositmult);
            // Survey costs are 5%, 15% and 25% of the buy price. For example, a price of 4,000,000
            // gives 200,000, 600,000 and 1,000,000.
            SurveyCost[0] = BuyPrice / 20;
            SurveyCost[1] = SurveyCost[0] * 3;
            SurveyCost[2] = SurveyCost[0] * 5;
			//If no specialized scene is given, use generic set
			if (possibleScenes == null || possibleScenes.Length == 0)
			{
				possibleScenes = new string[] { 
                    "oil_desert_01", 
                    "oil_forest_01", 
                    "oil_forest_02", 
                    "oil_mountains_01", 
                    "oil_coast", 
                    "oil_coast_02", 
                    "oil_cold",
                    "oil_steppe",
                    "oil_desert_02"
                };
			}
			// Next has an exclusive upper bound, so every scene in the list can be picked.
			Scene = possibleScenes[GlobalTools.RandGen.Next(0, possibleScenes.Length)];
		}

		/// <summary>
		/// Accessor for the surveydata of a site for a player
		/// </summary>
		public int GetSurveyLevel(string player)
		{
			// Remembers the player so the SurveyMin and SurveyMax accessors can read that player's
			// data.
			lastplayer = player;
			if (PlayerSurveyLevel.ContainsKey(player)) return PlayerSurveyLevel[player];
			else return 0;
		}

		/// <summary>
		/// Accessor for the surveydata of a site for a player
		/// </summary>
		public SurveyData GetSurveyData(string player)
		{
			// An unknown player gets zero estimates.
			if (PlayerSurveyData.ContainsKey(player)) return PlayerSurveyData[player];
			else return new SurveyData();
		}

		/// <summary>
		/// Set the survey level of the site for a player
		/// </summary>
		/// <param name="player">player to do that for</param>
		/// <param name="val">survey level, 0 = undiscovered, 1 = discovery done, 2 = moderate survey done, 3 = intense survey done</param>
		public void SetSurveyLevel(string player, int val)
		{
			// Estimates are drawn fresh on every call with level 2 or higher, so the same survey
			// repeated gives different bounds.
			PlayerSurveyLevel[player] = val;
			if (val >= 2)
			{ //Set only neccessary survey data for levels 2 or higher (1->2)
				int rmin;
				//default to level 2
				int rmax = 10;
				int lmin = 3;
				float range = 10000;
				if (val == 3)
				{ //intense survey upper and lower bounds
					rmax = 2;
					lmin = 1;
				}
                SurveyData psd = new SurveyData();
				
				// Level 2 puts the bounds 30,000 to 100,000 either side of the true reserve. Level
				// 3 narrows this to 10,000 to 20,000. Both sides are drawn separately.
				rmin = GlobalTools.RandGen.Next(lmin, rmax + 1);
                psd.SurveyMin = (float)(InitialReserve - (rmin * range));
		
				rmin = GlobalTools.RandGen.Next(lmin, rmax + 1);
                psd.SurveyMax = (float)(InitialReserve + (rmin * range));

                PlayerSurveyData[player] = psd;
			}
		}

        public MapSite Clone()
        {
            MapSite tms = new MapSite();
            this.CopyTo(tms);
            tms.BuyPrice = BuyPrice;
            // The survey cost array is copied value by value, so the clone does not share it.
            // Owner, by contrast, is shared as a reference.
            tms.SurveyCost[0] = SurveyCost[0];
            tms.SurveyCost[1] = SurveyCost[1];
            tms.SurveyCost[2] = SurveyCost[2];
            tms.OwnedBy = OwnedBy;
            tms.Owner = Owner;
            tms.PlayerSurveyLevel = new SerializableStringDictionary<int>();
            foreach (KeyValuePair<string, int> ks in PlayerSurveyLevel) tms.PlayerSurveyLevel[ks.Key] = ks.Value;
            tms.PlayerSurveyData = new SerializableStringDictionary<SurveyData>();
            foreach (KeyValuePair<string, SurveyData> ks in PlayerSurveyData) tms.PlayerSurveyData[ks.Key] = ks.Value;
            return tms;
        }

		/// <summary>
		/// Gets default caption to use f.i. for state display
		/// </summary>
		/// <returns>Company name or location</returns>
		public string GetCaption(int csid)
		{ 
			// Once the site is owned, the company name replaces the default field name.
			if (Owner != null) return Owner.name; 
			return Loca.Get("region_" + Region + "_field" + (csid + 1)); 
		}

	}
}
