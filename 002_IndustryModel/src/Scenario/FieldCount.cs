/*
 * Marks a scenario goal as met once the player's main company has at least a set number of child
 * companies. A sub-company is first resolved to its parent. Once reached, the goal stays done. The
 * editor writes the count through SaveData and reads it through LoadData, and Clone makes a fresh
 * open copy.
 */
using System;
using IndustryModel.Tool;
using IndustryModel.Data;

namespace IndustryModel.Scenario
{
	[Serializable]
	public class FieldCount : Target
	{
		public float value;
		
		// Constructors
		public FieldCount(float v, string lk = "", string[] langdata = null) : base(lk, langdata)
		{
			value = v;	
		}
		public FieldCount() : base(){}
		
		// Methods
		public override void SaveData(string in1, string in2, DateTime indate, string inres) 
		{
			// A blank or bad entry keeps the previous count, so the goal is not met at once.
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
			get { return "Field Ownership to reach"; }
		}

		/// <summary>
		/// After the first success this returns true without counting again. Example: value 3 and
		/// three children sets Done and stamps DoneAt with ctime.
		/// </summary>
		public override bool CheckDone (Company c, DateTime ctime)
		{
			if (State == TargetState.Done) return true;
			MainCompany mc;
			if (c as MainCompany == null) mc = c.parent;
			else mc = c as MainCompany;
			if (mc.children.Count >= value)
			{
				State = TargetState.Done;
				DoneAt = ctime;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gives the localized progress text with the current child count only while the target is
		/// open; any other state yields an empty string.
		/// </summary>
		public override string GetDetails (Company c, DateTime ctime)
		{
			if (State == TargetState.Open)
			{
				MainCompany mc;
				if (c as MainCompany == null) mc = c.parent;
				else mc = c as MainCompany;
				return Loca.Get("targetstate_fieldcount_detail", mc.children.Count.ToString());
			} 
			return "";
		}
		
		public override float GetDetailsValue (Company c, DateTime ctime)
		{
			MainCompany mc;
			if (c as MainCompany == null) mc = c.parent;
			else mc = c as MainCompany;
			return mc.children.Count;
		}
		
		public override string ToString ()
		{	
			return "[Target-FieldCount: " + value.nf("N0") + "]: LK = " + langkey;
		}	
		
		public override object Clone ()
		{
			return new FieldCount(value, langkey, langdata);
		}
	}
}
