/*
 * Abstract base for scenario scores. Each score holds a point value and a text key, and subclasses
 * turn a company's state into points in Calculate. The XmlInclude list lets XML serialization read
 * and write the listed subclasses where a Score is expected. The editor moves values through
 * LoadData and SaveData.
 */
using System;
using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Unit;
using IndustryModel.Tool;

namespace IndustryModel.Scenario
{

	[Serializable]
	[XmlInclude(typeof(BalanceAbovePer))]
	[XmlInclude(typeof(BalanceAboveScore))]
	[XmlInclude(typeof(ResourceValueGTPer))]
	[XmlInclude(typeof(StorageAbovePer))]
	[XmlInclude(typeof(StorageAboveScore))]
	[XmlInclude(typeof(TargetMetBeforePer))]
	[XmlInclude(typeof(TargetMetScore))]
	[XmlInclude(typeof(TimeElapsedPer))]
	[XmlInclude(typeof(TimeNotElapsedPer))]
	[XmlInclude(typeof(TimeElapsedScore))]
	public abstract class Score
	{
		public int score;
		public string langkey;
		
		public Score()
		{
			score = 0;
			langkey = "";
		}
		public Score(int val)
		{
			score = val;	
			langkey = "";
		}

		public abstract int Calculate(Company c, DateTime ctime, ScoreCalcType sctype);
		
		public virtual string CapI1 { get { return "Score to gain"; } }
		public virtual string CapI2 { get { return ""; } }
		public virtual string CapI3 {get { return ""; } }
		public virtual string CapDate { get { return ""; } }
		public virtual string CapRes { get { return ""; } }
		
		/// <summary>
		/// Only the first field carries data here; subclasses call this method first and then fill
		/// their own fields. The date is always set to a fixed value.
		/// </summary>
		public virtual void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4)
		{
			i1 = score.ToString();
			i2 = i3 = i4 = "";
			dt = new DateTime(2014,1,1);
		}
		
		public virtual string Caption
		{
			get { return Loca.Get(langkey, score.nf("N0")); }
		}
		
		public virtual void SaveData(string i1, string i2, string i3, DateTime dt, string i4)
		{
			// Int32.TryParse sets score to 0 when i1 is not a whole number.
			Int32.TryParse(i1, out score);
		}
		
		public override string ToString ()
		{
			if (!String.IsNullOrEmpty(langkey))
			{
				return "[" + this.GetType().ToString() + " Score " + score.ToString() + ", LK " + langkey + "]";
			}
			return "[" + this.GetType().ToString() + " Score " + score.ToString() + "]";
		}
	}
}
