/*
 * Marks a scenario goal as met once the main company, or the parent of a sub-company, reaches a
 * set count from regionAccessCount. Once done, it stays done. The editor fills the count through
 * SaveData.
 */
using System;
using IndustryModel.Tool;
using IndustryModel.Data;

namespace IndustryModel.Scenario
{
	[Serializable]
	public class RegionCount : Target
	{
		public float value;
		
		// Constructors
		public RegionCount(float v, string lk = "", string[] langdata = null) : base(lk, langdata)
		{
			value = v;	
		}
		public RegionCount() : base(){}
		
		// Methods
		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			// TryParse writes 0 to value when in1 cannot be parsed, so such input sets the target
			// count to 0.
			Single.TryParse(in1, out value);
		}
		
		public override void LoadData(out string in1, out string in2, out DateTime indate, out string inres)
		{
			in1 = value.ToString();
			in2 = "";
			indate = new DateTime();
			inres = "";
		}

		public override string CapIn1 {
			get { return "Region access count to reach"; }
		}

		/// <summary>
		/// Example: value 2 and a count of 2 marks the target done and stamps DoneAt; later calls
		/// return true without counting again.
		/// </summary>
		public override bool CheckDone (Company c, DateTime ctime)
		{
			if (State == TargetState.Done) return true;
			MainCompany mc;
			if (c as MainCompany == null) mc = c.parent;
			else mc = c as MainCompany;
			if (mc.regionAccessCount() >= value)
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
				MainCompany mc;
				if (c as MainCompany == null) mc = c.parent;
				else mc = c as MainCompany;
				return Loca.Get("targetstate_regioncount_detail", mc.regionAccessCount().ToString());
			} 
			return "";
		}
		
		/// <summary>
		/// Returns the live count in every state, unlike GetDetails, which is empty once the target
		/// is no longer open.
		/// </summary>
		public override float GetDetailsValue (Company c, DateTime ctime)
		{
			MainCompany mc;
			if (c as MainCompany == null) mc = c.parent;
			else mc = c as MainCompany;
			return mc.regionAccessCount();
		}
		
		public override string ToString ()
		{	
			return "[Target-RegionCount: " + value.nf("N0") + "]: LK = " + langkey;
		}	
		
		public override object Clone ()
		{
			return new RegionCount(value, langkey, langdata);
		}
	}
}
