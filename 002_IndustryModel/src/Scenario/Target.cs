/*
 * Abstract base for scenario goals. Each goal keeps a state that starts Open, the time it was met,
 * and a text key with arguments. Subclasses decide completion in CheckDone and exchange editor
 * values through SaveData and LoadData. The XmlInclude list lets XML serialization handle the
 * listed subclasses.
 */
using System;
using IndustryModel.Data;
using System.Xml.Serialization;

namespace IndustryModel.Scenario
{
	[Serializable]
	[XmlInclude(typeof(Balance))]
	[XmlInclude(typeof(BalanceBy))]
	[XmlInclude(typeof(Storage))]
	[XmlInclude(typeof(TimeElapsed))]
	[XmlInclude(typeof(ResourceValueGT))]
	[XmlInclude(typeof(OwnUnit))]
	[XmlInclude(typeof(RegionCount))]
	[XmlInclude(typeof(FieldCount))]
	[XmlInclude(typeof(FieldCountIn))]
	public abstract class Target : ICloneable
	{
		public TargetState State { get; set; }
		public DateTime DoneAt { get; set; }
		public string langkey;
		public string[] langdata;

		public abstract bool CheckDone(Company c, DateTime ctime);
		
		public abstract void SaveData(string in1, string in2, DateTime indate, string inres);
		public abstract void LoadData(out string in1, out string in2, out DateTime indate, out string inres);
		
		public virtual string CapIn1 { get { return ""; } }
		public virtual string CapIn2 { get { return ""; } }
		public virtual string CapDate { get { return ""; } }
		public virtual string CapRes { get { return ""; } }
		
		
		public abstract float GetDetailsValue(Company c, DateTime ctime);
		
		protected virtual void init()
		{
			State = TargetState.Open;
			langkey = "";
			langdata = new string[0];
		}

		public Target()
		{
			init();
		}
		
		/// <summary>
		/// Copies the given argument array so the target does not share it with the caller; null
		/// becomes an empty array.
		/// </summary>
		public Target(string lk, string[] ld)
		{
			init();
			langkey = lk;
			if (ld != null) langdata = (string[])ld.Clone();
			else langdata = new string[0];
		}
		
		public virtual string GetDetails(Company c, DateTime ctime)
		{
			return "";
		}	
		
		/// <summary>
		/// Returns null here. Gameovers in GameScenario casts the result of Clone, so each target
		/// kept there relies on its own override.
		/// </summary>
		public virtual object Clone()
		{
			return null;
		}

		public override string ToString ()
		{	
			return "["+GetType().ToString()+"]: LK = " + langkey;
		}

	}
}
