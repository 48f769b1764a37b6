/*
 * Describes one supply offer: a daily amount of a commodity at a unit price for a number of days,
 * with a partner name and an opinion threshold. Factory fills a new contract from ranges relative
 * to the current game time and derives the end date and failure penalty. Revenue and cancellation
 * penalties are computed on each read from the stored fields. The owner and the resolved commodity
 * are excluded from serialization, and Comm rebuilds the commodity from commid on demand.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using IndustryModel.Setup;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
	[Serializable]
	public class Contract
	{
		public float dailyAmount;

		public DateTime start;

		public float durationDays;

		public float pricePerUnit;

		public float failPenalty;

		public string partner;

		public string suffix;

		public float opthres;

		public string commid;

		public int level;

		[NonSerialized]
		[XmlIgnore]
		public Company owner;

		private int uid;

		[NonSerialized]
		[XmlIgnore]
		private Commodity ccomm;

		public DateTime endDate;

		public float DailyAmount => dailyAmount;

		public DateTime Start => start;

		public DateTime End => endDate;

		public float DurationDays => durationDays;

		public float PricePerUnit => pricePerUnit;

		public float Penalty => failPenalty;

		public string PartnerName
		{
			get
			{
				// Repairs contracts loaded without a name by generating and storing one the first
				// time the name is read; Loca.Get then translates both parts.
				if (string.IsNullOrEmpty(partner) || string.IsNullOrEmpty(suffix))
				{
					partner = GlobalTools.GetRandomName();
					suffix = GlobalTools.GetRandomSuffix();
				}
				return Loca.Get(partner) + " " + Loca.Get(suffix);
			}
		}

		public int UniqueID
		{
			get
			{
				return uid;
			}
			set
			{
				uid = value;
			}
		}

		public float OpinionThreshold => opthres;

		public int Level => level;

		/// <summary>
		/// Cancelling before the start costs a quarter of failPenalty, and cancelling while running
		/// costs half of it.
		/// </summary>
		public float PenaltyCancelBefore => failPenalty / 4f;

		public float PenaltyCancelActive => failPenalty / 2f;

		public float Revenue => pricePerUnit * DailyAmount;

		public float TotalRevenue => pricePerUnit * DailyAmount * DurationDays;

		public Commodity Comm
		{
			get
			{
				if (ccomm != null)
				{
					return ccomm;
				}
				// The fallback to the first commodity is not cached, so an unknown commid is
				// looked up again on every access.
				if (string.IsNullOrEmpty(commid) || !BaseGameData.inst.commodity.ContainsKey(commid))
				{
					return BaseGameData.inst.commodity.Values.First();
				}
				ccomm = BaseGameData.inst.commodity[commid];
				return ccomm;
			}
		}

		public Contract()
		{
			dailyAmount = 500f;
			durationDays = 30f;
			opthres = -10f;
			commid = "";
			ccomm = null;
			owner = null;
		}

		public bool IsActive(DateTime ctime)
		{
			// Half-open interval: active from start up to but excluding endDate.
			return ctime >= start && ctime < endDate;
		}

		public static Contract Factory(DateTime ctime, Range startTime, Range amount, Range duration, Range pricePerUnit, float opinionThres)
		{
			float amount2 = amount.GetStepped();
			float pricePerUnit2 = pricePerUnit.GetFloat(100f);
			return Factory(ctime, startTime, amount2, duration, pricePerUnit2, opinionThres);
		}

		public static Contract Factory(DateTime ctime, Range startTime, float amount, Range duration, float pricePerUnit, float opinionThres)
		{
			Contract contract = new Contract();
			// Dropping the time of day makes every start fall at midnight, startTime stepped days
			// after the current date.
			DateTime dateTime = new DateTime(ctime.Year, ctime.Month, ctime.Day);
			contract.start = dateTime.AddDays(startTime.GetStepped());
			contract.durationDays = duration.GetStepped();
			contract.dailyAmount = amount;
			contract.pricePerUnit = pricePerUnit;
			contract.opthres = opinionThres;
			// A quarter of the total contract value, rounded, for example 500 units/day at 10 for
			// 30 days gives 0.25 × 150000 = 37500.
			contract.failPenalty = 0.25f * contract.dailyAmount * contract.pricePerUnit * contract.durationDays;
			contract.failPenalty = (float)Math.Round(contract.failPenalty);
			contract.partner = GlobalTools.GetRandomName();
			contract.suffix = GlobalTools.GetRandomSuffix();
			contract.endDate = contract.start.AddDays(contract.durationDays);
			return contract;
		}

		public override string ToString()
		{
			return string.Format("[Contract {0} from {1} dur {2} amount {3} for {4} OT {5}]", partner, start, durationDays, dailyAmount, pricePerUnit, opthres);
		}
	}
}
