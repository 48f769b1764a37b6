/*
 * Concrete goal and score types for scenarios. Goals check a company's balance, storage, an
 * operational unit or a resource value. All but OwnUnit stay Done with DoneAt once met, while
 * OwnUnit rechecks on every call. BalanceBy throws when its date passes first. The Per scores
 * award points per step above a threshold, and StorageAboveScore gives a flat amount. Each type
 * maps its fields to the editor's generic inputs in LoadData and SaveData and supplies captions
 * for those inputs.
 */
using IndustryModel.Data;
using System;
using IndustryModel.Tool;
using System.Xml.Serialization;
using IndustryModel.Unit;

namespace IndustryModel.Scenario
{
	[Serializable]
	public class Balance : Target, ICloneable
	{
		public float valuegt;
		
		public Balance() : base(){}
		public Balance(float value, string lk = "", string[] ld = null) : base(lk, ld)
		{
			valuegt = value;
		}

		/// <summary>
		/// Compares the given company's own account balance with valuegt using &gt;=; once Done, it
		/// returns true without checking again.
		/// </summary>
		public override bool CheckDone (Company c, DateTime ctime)
		{	
			if (State == TargetState.Done) return true;
			if (c.AccountBalance >= valuegt)
			{
				State = TargetState.Done;
				DoneAt = ctime;
				return true;
			}
			return false;
		}

		public override string CapIn1 {
			get { return "Balance to reach"; }
		}

		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			// A blank or bad entry keeps the previous balance, so the goal is not met at once.
			float newvalue;
			if (Single.TryParse(in1, out newvalue))
				valuegt = newvalue;
		}
		public override void LoadData (out string in1, out string in2, out DateTime indate, out string inres)
		{
			// Shows the goal as a whole number in the editor.
			in1 = GlobalTools.nf(valuegt, "N0");
			in2 = "";
			indate = new DateTime();
			inres = "";
		}
		
		public override string GetDetails(Company c, DateTime ctime)
		{
			if (State == TargetState.Open)
			{
				return Loca.Get("targetstate_balance_detail", GlobalTools.nf(c.AccountBalance, "N0"));
			}
			return "";
		}
		
		public override float GetDetailsValue (Company c, DateTime ctime)
		{
			return (float)c.AccountBalance;
		}
		
		public override string ToString ()
		{
			return "[Target-Balance: " + GlobalTools.nf(valuegt, "N0") + "]: LK = " + langkey;
		}
		
		public override object Clone ()
		{
			return new Balance(valuegt, langkey, langdata);	
		}
	}
	
	[Serializable]
	public class BalanceBy : Balance, ICloneable
	{			
		public DateTime by;
		
		public BalanceBy() : base()
		{
			by = new DateTime(2014, 1, 1);
		}
		
		public BalanceBy(float value, DateTime timeout, string lk = "", string[] ld = null) : base(value, lk, ld)
		{
			by = timeout;
		}
		/// <summary>
		/// A goal met on time stays met. Otherwise, once ctime passes by, the state becomes Failed
		/// and a TargetFailedException carries this target and both dates to the caller. A ctime
		/// equal to by does not fail yet.
		/// </summary>
		public override bool CheckDone(Company c, DateTime ctime)
		{
			bool check = base.CheckDone(c, ctime);
			if (check) return check;
			if (ctime > by)
			{
				State = TargetState.Failed;
				throw new TargetFailedException(this, "Date " + ctime.ToString() + " past by-Date " + by.ToString());
			}	
			return false;
		}
		/// <summary>
		/// Balance.SaveData parses the balance, and the date input always replaces by.
		/// </summary>
		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			base.SaveData(in1, in2, indate, inres);	
			by = indate;
		}
		public override void LoadData (out string in1, out string in2, out DateTime indate, out string inres)
		{
			in1 = GlobalTools.nf(valuegt, "N0");
			in2 = "";
			inres = "";
			indate = by;
		}
		public override string CapIn1 {
			get { return "Balance to reach"; }
		}
		
		public override string CapDate {
			get { return "Date to reach the balance at the latest"; }
		}	
		
		public override string GetDetails(Company c, DateTime ctime)
		{
			if (State == TargetState.Open)
			{
				// The remaining time is by minus ctime in days, e.g. 10.5 when by is ten and a
				// half days ahead.
				return Loca.Get("targetstate_balanceby_detail", GlobalTools.nf(c.AccountBalance, "N0"), Loca.GetTimespan((by - ctime).TotalDays, true, true));
			}
			return "";
		}
		
		public override object Clone ()
		{
			return new BalanceBy(valuegt, by, langkey, langdata);	
		}
	}
	
	
	public class OwnUnit : Target, ICloneable
	{
		public string unitid; 	// which unit to own
		public bool doneonce;
		
		public OwnUnit(string which, string lk = "", string[] ld = null) : base(lk, ld)
		{
			unitid = which;
			doneonce = false;
		}
		
		public OwnUnit() : base()
		{
		}
		
		/// <summary>
		/// This goal does not stay done: each call searches the units again and sets Done, or back
		/// to Open. doneonce keeps DoneAt at the first time an operational unit of this ID was
		/// seen.
		/// </summary>
		public override bool CheckDone (Company c, DateTime ctime)
		{
			foreach (SingleUnit u in c.units)
			{
				if (u.UnitID == unitid && u.IsOperational)
				{
					if (!doneonce)
					{	
						DoneAt = ctime;
						doneonce = true;
					}
					State = TargetState.Done;
					return true;
				}
			}
			State = TargetState.Open;
			return false;
		}
		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			unitid = in1;	
		}
		
		/// <summary>
		/// Reports 1 when the last check found the unit and 0 otherwise, based on the stored State
		/// rather than a new search.
		/// </summary>
		public override float GetDetailsValue (Company c, DateTime ctime)
		{
			if (State != TargetState.Open) 
			{
				return 1f;
			}
			return 0f;
		}

		public override void LoadData (out string in1, out string in2, out DateTime indate, out string inres)
		{
			in1 = unitid;
			in2 = "";
			inres = "";
			indate = new DateTime();
		}
		
		public override string CapIn1 {
			get { return "Unit ID to own"; }
		}
		
		public override object Clone ()
		{
			// The copy starts with doneonce false, so its DoneAt is set anew on its first success.
			return new OwnUnit(unitid, langkey, langdata);	
		}
		
	
		
	}	
	

	public class ResourceValueGT : Target
	{
		public string resource;
		public float value;
		/// <summary>
		/// res is the parsed form of resource and is not serialized. After loading through the
		/// parameterless constructor it is Resource.none, so LoadData and CheckDone parse resource
		/// again when they see none.
		/// </summary>
		[XmlIgnore]
		private Resource res;
		
		public ResourceValueGT(string which, float val, string lk = "", string[] ld = null) : base(lk, ld)
		{
			resource = which;
			value = val;
			try
			{
				// Parsing ignores case; an unknown name falls back to credits.
				res = (Resource)Enum.Parse(typeof(Resource), resource, true);
			}
			catch
			{
				res = Resource.credits;
			}
		}
		
		public ResourceValueGT(): base()
		{
			res = Resource.none;
			resource = "";
		}
		
		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			// The resource name comes from inres and the target value from in2; in1 is not used.
			// An unknown name falls back to credits, and a bad number keeps the previous value.
			resource = inres;
			try
			{
				GlobalTools.LogInfo("Saving inres data " + inres);
				res = (Resource)Enum.Parse(typeof(Resource), resource, true);
			}
			catch (ArgumentException)
			{
				res = Resource.credits;	
			}
			float newvalue;
			if (Single.TryParse(in2, out newvalue))
				value = newvalue;
		}
		
		public override void LoadData (out string in1, out string in2, out DateTime indate, out string inres)
		{
			in1 = "";
			in2 = value.ToString();
			// While res is still none, the stored text is returned as is and parsed for later
			// calls; otherwise the enum name is shown.
			if (res == Resource.none)
			{
				inres = resource;
				try 
				{
					res = (Resource)Enum.Parse(typeof(Resource), resource, true);
				} 
				catch (ArgumentException)
				{
					res = Resource.credits;	
				}
			}
			else
			{
				inres = res.ToString();
			}
			GlobalTools.LogInfo("Loading inres data " + inres);
			indate = new DateTime();
		}
		
		public override string CapRes {
			get { return "Resource to watch"; }
		}
		
		public override string CapIn2 {
			get { return "Value to Achieve in the resource"; }
		}
		
		public override bool CheckDone (Company c, DateTime ctime)
		{
			if (State == TargetState.Done) return true;
			if (res == Resource.none) 
			{
				res = (Resource)Enum.Parse(typeof(Resource), resource, true);	
			}
			float val = 0;
			// The three opinion resources are read straight from the company, and any other
			// resource comes from GetSum. The goal needs the value strictly above the target: val
			// 50 against value 50 stays open.
			if (res == Resource.opinionPub)
			{
				val = c.OpinionPublic;
			}
			else if (res == Resource.opinionGov)
			{
				val = c.OpinionGov;
			}
			else if (res == Resource.opinionMarket)
			{
				val = c.OpinionMarket;
			}
			else 
			{
				val = c.GetSum(res, true, true, false, true);	
			}
			if (val > value)
			{
				State = TargetState.Done;
				DoneAt = ctime;
				return true;
			}
			return false;
		}
		
		public override string GetDetails(Company c, DateTime ctime)
		{
			if (State == TargetState.Open)
			{
				float val = GetDetailsValue(c, ctime);
				return Loca.Get("targetstate_resourcevaluegt_detail", 
					Loca.Get("res_" + res.ToString()),
					val.nf("N2"));
			}
			return "";
		}
		
		/// <summary>
		/// Repeats the lookup done in CheckDone but returns 0 once the target is no longer open.
		/// </summary>
		public override float GetDetailsValue (Company c, DateTime ctime)
		{
			if (State == TargetState.Open)
			{
				float val = 0;
				if (res == Resource.opinionPub)
				{
					val = c.OpinionPublic;
				}
				else if (res == Resource.opinionGov)
				{
					val = c.OpinionGov;
				}
				else if (res == Resource.opinionMarket)
				{
					val = c.OpinionMarket;
				}
				else 
				{
					val = c.GetSum(res, true, true, false, true);	
				}
				return val;
			}
			return 0;
		}

		public override object Clone ()
		{
			return new ResourceValueGT(resource, value, langkey, langdata);	
		}
	}
	
	// SCORES
	[Serializable]
	public class ResourceValueGTPer : Score 
	{
		public float value;			// value where score start giving
		public float step;			// every [step] you gain a score..
		public Resource res;		// resource to check
		
		public ResourceValueGTPer(int scoreval, Resource which, float scoreabove, float scorestep) : base(scoreval)
		{
			res = which;
			value = scoreabove;
			step = scorestep;
		}
		
		public ResourceValueGTPer() : base(){}
		
		public override string CapI2 {
			get { return "Value above which a Score is given"; }
		}
		public override string CapI3 {
			get { return "Stepping for Score (Gain Score for every Step above Value)"; }
		}
		public override string CapRes {
			get { return "Resource Value to check for Scoring"; }
		}

		
		public override void LoadData (out string i1, out string i2, out string i3, out DateTime dt, out string i4)
		{
			base.LoadData (out i1, out i2, out i3, out dt, out i4);
			i2 = value.ToString();
			i3 = step.ToString();
			i4 = res.ToString();
		}
		
		public override void SaveData (string i1, string i2, string i3, DateTime dt, string i4)
		{
			base.SaveData (i1, i2, i3, dt, i4);
			// TryParse sets value to 0 when i2 cannot be parsed.
			Single.TryParse(i2, out value);
			// A step that cannot be parsed keeps the previous one.
			float newstep;
			if (Single.TryParse(i3, out newstep))
				step = newstep;
			try 
			{
				// Unlike ResourceValueGT, this parse is case-sensitive, and an unknown name falls
				// back to opinion rather than credits.
				res = (Resource)Enum.Parse(typeof(Resource), i4);
			}
			catch (ArgumentException)
			{
				res = Resource.opinion;	
			}
		}
		
		public override int Calculate (Company c, DateTime ctime, ScoreCalcType sctype)
		{
			float val = 0;
			if (res == Resource.opinionPub)
			{
				val = c.OpinionPublic;
			}
			else if (res == Resource.opinionGov)
			{
				val = c.OpinionGov;
			}
			else if (res == Resource.opinionMarket)
			{
				val = c.OpinionMarket;
			}
			else 
			{
				val = c.GetSum(res, true, true, false, true);	
			}
			// Below the threshold the score is 0, and above it only the surplus is divided by step:
			// value 100, step 10, score 5, val 120 gives 10.
			if (val < value) return 0;
			// Math.Round's default rounds halfway results to even, e.g. 2.5 becomes 2.
			return (int)Math.Round(((val - value) / step) * score);
		}
	}
	
	[Serializable]
	public class Storage : Target
	{
		public float value;
		
		// Constructors
		public Storage(float v, string lk = "", string[] langdata = null) : base(lk, langdata)
		{
			value = v;	
		}
		public Storage() : base(){}
		
		// Methods
		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			float newvalue;
			if (Single.TryParse(in1, out newvalue))
				value = newvalue;
		}
		
		public override void LoadData(out string in1, out string in2, out DateTime indate, out string inres)
		{
			in1 = value.ToString();
			in2 = "";
			indate = new DateTime();
			inres = "";
		}

		public override string CapIn1 {
			get { return "Storage to reach"; }
		}

		/// <summary>
		/// Measures the company's CommodityStorage with &gt;=; once Done, it returns true without
		/// checking again.
		/// </summary>
		public override bool CheckDone (Company c, DateTime ctime)
		{
			if (State == TargetState.Done) return true;
			if (c.CommodityStorage >= value)
			{
				State = TargetState.Done;
				DoneAt = ctime;
				return true;
			}
			return false;
		}
		
		public override string GetDetails (Company c, DateTime ctime)
		{
			if (State == TargetState.Open)
			{
				return Loca.Get("targetstate_storage_detail", GlobalTools.nf(c.CommodityStorage, "N0"));
			} 
			return "";
		}
		
		public override float GetDetailsValue (Company c, DateTime ctime)
		{
			return (float)c.CommodityStorage;
		}
		
		public override string ToString ()
		{	
			return "[Target-Storage: " + value.nf("N0") + "]: LK = " + langkey;
		}	
		
		public override object Clone ()
		{
			return new Storage(value, langkey, langdata);
		}
	}
	
	
	// SCORES
	[Serializable]
	public class StorageAbovePer : Score 
	{
		public float value;			// value where score start giving
		public float step;			// every [step] you gain a score..
		
		public StorageAbovePer(int scoreval, float scoreabove, float scorestep) : base(scoreval)
		{
			value = scoreabove;
			step = scorestep;
		}
		
		/// <summary>
		/// The parameterless constructor starts with a threshold of 10000 and a step of 1000;
		/// stored values replace these when XML loading supplies them.
		/// </summary>
		public StorageAbovePer() : base()
		{
			value = 10000;
			step = 1000;
		}
		
		public override string CapI2 {
			get { return "Storage to surpass for scoring"; }
		}
		public override string CapI3 {
			get { return "Stepping for Score (Gain Score for every Step above Storage)"; }
		}
		
		public override void LoadData (out string i1, out string i2, out string i3, out DateTime dt, out string i4)
		{
			base.LoadData (out i1, out i2, out i3, out dt, out i4);
			i2 = value.nf("N0");
			i3 = step.ToString();
		}
		
		public override void SaveData (string i1, string i2, string i3, DateTime dt, string i4)
		{
			base.SaveData (i1, i2, i3, dt, i4);
			// TryParse sets value to 0 on bad input, while step keeps its old value.
			Single.TryParse(i2, out value);
			// A step that cannot be parsed keeps the previous one.
			float newstep;
			if (Single.TryParse(i3, out newstep))
				step = newstep;
		}
		
		/// <summary>
		/// An empty langkey falls back to the score_storageaboveper key, and the text receives
		/// score, threshold and step.
		/// </summary>
		public override string Caption 
		{
			get { return Loca.Get(String.IsNullOrEmpty(langkey)?"score_storageaboveper":langkey,
				score.nf("N0"),value.nf("N0"), step.nf("N0")); 
			}
		}
		
		/// <summary>
		/// Example: storage 12500, value 10000, step 1000 and score 2 give (2500 / 1000) * 2 = 5;
		/// storage below value gives 0.
		/// </summary>
		public override int Calculate (Company c, DateTime ctime, ScoreCalcType sctype)
		{
			float val = (float)(c.CommodityStorage - value);
			if (val < 0) return 0;
			return (int)Math.Round((val / step) * score);
		}
	}
	
	public class StorageAboveScore : Score 
	{
		public float value;			// value where score start giving

		public StorageAboveScore(int scoreval, float scoreabove) : base(scoreval)
		{
			value = scoreabove;
		}
		
		/// <summary>
		/// value stays 0 here, so until data is set any storage of 0 or more earns the score.
		/// </summary>
		public StorageAboveScore() : base()
		{
			
		}
		
		public override string CapI2 {
			get { return "Storage for Score"; }
		}
		
		public override void LoadData (out string i1, out string i2, out string i3, out DateTime dt, out string i4)
		{
			base.LoadData (out i1, out i2, out i3, out dt, out i4);
			i2 = value.nf("N0");
		}
		
		public override void SaveData (string i1, string i2, string i3, DateTime dt, string i4)
		{
			base.SaveData (i1, i2, i3, dt, i4);
			Single.TryParse(i2, out value);
		}
		
		public override string Caption 
		{
			get { return Loca.Get(String.IsNullOrEmpty(langkey)?"score_storageabove":langkey,
				score.nf("N0"), value.nf("N0")); 
			}
		}
		
		/// <summary>
		/// Gives the whole score once storage reaches value, with no steps, and storage exactly at
		/// value counts. Example: value 5000, score 3 and storage 5000 give 3.
		/// </summary>
		public override int Calculate (Company c, DateTime ctime, ScoreCalcType sctype)
		{
			float val = (float)(c.CommodityStorage - value);
			if (val < 0) return 0;
			return score;
		}
	}
}
