/*
 * Keeps a pool of open contract offers for the main commodity, sized between contractCount.min and
 * max. Update, driven by game time, adds one offer per generate interval and, once per day, drops
 * offers whose start has passed and refills the pool to the minimum. UpdateRanges sizes amounts
 * from the other companies' logistics and production, and GenerateContract picks an opinion level,
 * derives the price from the cached market price and hands the contract to AddContract. Listeners
 * learn of changes through the three events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IndustryModel.Setup;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
	[Serializable]
	public class ContractMarket
	{
		public delegate void SimpleEvent();

		public delegate void ContractModEvent(int contractid);

		public List<Contract> contracts;

		private Range contractCount;

		private Range generateInterval;

		/// <summary>
		/// Game time at which Update next tries to add an offer; rescheduled after every attempt,
		/// even when the pool is full.
		/// </summary>
		public DateTime nextGenerate;

		private Range startDelay;

		private Range durationDays;

		private Range priceRange;

		private Range amountRange;

		public int uniqueid;

		public DateTime nextExpireCheck;

		private Commodity comm;

		private float cmprice;

		/// <summary>
		/// Opinion threshold per contract level; the index into this array becomes Contract.level,
		/// so higher levels ask for a better opinion.
		/// </summary>
		[XmlIgnore]
		public static float[] opinionRangeSteps = new float[5] { -10f, -5f, 0f, 2f, 5f };

		public event SimpleEvent OnContractUpdate;

		public event ContractModEvent OnContractAdded;

		public event ContractModEvent OnContractRemoved;

		public ContractMarket()
		{
			contractCount = new Range(8f, 20f);
			generateInterval = new Range(3f, 6f);
			contracts = new List<Contract>(20);
			durationDays = new Range(30f, 180f);
			durationDays.step = 30;
			priceRange = new Range(10f, 100f);
			startDelay = new Range(14f, 28f);
			startDelay.step = 7;
			amountRange = new Range(100f, 800f);
			amountRange.step = 50;
			uniqueid = 1;
		}

		public void InitializeContractMarket(Game g)
		{
			DateTime currentTime = g.tc.CurrentTime;
			comm = BaseGameData.inst.commodity[g.MainCommID];
			cmprice = g.mc[comm.id].CurrentPrice;
			// Ranges are rescaled only when the HQ has children; otherwise the constructor
			// defaults for amountRange stay in use.
			if (g.HQ.children.Count > 0)
			{
				UpdateRanges(g.companies, g.mc[comm.id].CurrentPrice);
			}
			// Rebuilt as one past the highest loaded id so that new contracts never reuse an id
			// from a save.
			uniqueid = 1;
			foreach (Contract contract in contracts)
			{
				if (contract.UniqueID >= uniqueid)
				{
					uniqueid = contract.UniqueID + 1;
				}
				if (string.IsNullOrEmpty(contract.commid))
				{
					contract.commid = comm.id;
				}
			}
			// Expiry runs before the refill so that stale offers from a save are replaced rather
			// than counted toward the minimum.
			DoExpireCheck(currentTime);
			while (contracts.Count < contractCount.min)
			{
				// Initial fill broadcasts no message but still raises OnContractAdded for each
				// contract.
				GenerateContract(g, preventMessage: true);
			}
			UpdateNextGenerate(currentTime);
		}

		public void OnLoaded(Game g)
		{
			// In network games this setup is skipped on load.
			if (!NetworkTools.IsNetworkGame)
			{
				InitializeContractMarket(g);
			}
		}

		private void UpdateNextGenerate(DateTime ctime)
		{
			nextGenerate = ctime.AddDays(generateInterval.GetStepped());
		}

		private int RoughRound(float value, int step)
		{
			// Rounds to the nearest multiple of step, for example 123.4 with step 100 gives
			// Math.Round(1.234) × 100 = 100.
			return (int)Math.Round(value / (float)step) * step;
		}

		private void UpdateRanges(List<Company> comps, float MarketPrice)
		{
			cmprice = MarketPrice;
			float num = float.MaxValue;
			// The upper bound starts at 2000, so amountRange.max is at least RoughRound(2000 ×
			// 0.5) = 1000 whatever the companies report.
			float num2 = 2000f;
			foreach (Company comp in comps)
			{
				if (comp is MainCompany)
				{
					continue;
				}
				// Both a company's logistics sum and its region production feed the same min and
				// max, so the widest span over both measures wins.
				float sum = comp.GetSum(Resource.logistics, true, false, false, true);
				if (sum < num)
				{
					num = sum;
				}
				if (sum > num2)
				{
					num2 = sum;
				}
				sum = comp.RegionProduction;
				if (sum < num)
				{
					num = sum;
				}
				if (sum > num2)
				{
					num2 = sum;
				}
			}
			// Smallest figure × 0.1 and largest × 0.5, each rounded to hundreds and never below
			// 100.
			amountRange.min = Math.Max((float)RoughRound(num * 0.1f, 100), 100f);
			amountRange.max = Math.Max((float)RoughRound(num2 * 0.5f, 100), 100f);
			GlobalTools.LogInfo("UpdateRanges, " + comps.Count + " Companies, " + num + " - " + num2 + " results in amountRange " + amountRange.ToString());
		}

		public void Update(Game g)
		{
			DateTime currentTime = g.tc.CurrentTime;
			if (currentTime >= nextGenerate)
			{
				// At most one offer per interval, and only while the pool is below its maximum.
				if (contracts.Count < contractCount.max)
				{
					UpdateRanges(g.companies, g.mc[g.MainCommID].CurrentPrice);
					GenerateContract(g);
				}
				UpdateNextGenerate(currentTime);
			}
			// Expiry and refill run at most once per day, because DoExpireCheck moves
			// nextExpireCheck to the next midnight.
			if (!(currentTime >= nextExpireCheck))
			{
				return;
			}
			DoExpireCheck(currentTime);
			if (contracts.Count >= contractCount.min)
			{
				return;
			}
			UpdateRanges(g.companies, g.mc[g.MainCommID].CurrentPrice);
			while (contracts.Count < contractCount.min)
			{
				GenerateContract(g);
			}
		}

		public void AddContract(Contract c, bool donotify)
		{
			contracts.Add(c);
			Game game = GameControl.inst.game;
			if (donotify)
			{
				ContractUpdated();
				DateTime currentTime = game.tc.CurrentTime;
				// Days until the contract starts, passed with the new-contract message.
				double days = (c.Start - currentTime).TotalDays;
				Message msg = new Message(game.tc.CurrentTime, 1, "msg_newcontract", Message.Area.contract, days);
				msg.data = new object[1] { c };
				game.BroadcastMessage(msg);
			}
			// Raised whether or not donotify is set, so add listeners also see silent additions.
			ContractAdded(c.UniqueID);
		}

		private void GenerateContract(Game g, bool preventMessage = false)
		{
			int num = GlobalTools.RandGen.Next(opinionRangeSteps.Length);
			// Prefers the lowest level that no current contract holds, so all five levels tend to
			// stay on offer; the random level stands only when every level is taken.
			for (int i = 0; i < opinionRangeSteps.Length; i++)
			{
				bool flag = true;
				foreach (Contract contract in contracts)
				{
					if (contract.Level == i)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					num = i;
					break;
				}
			}
			float num2 = opinionRangeSteps[num];
			float num3 = amountRange.GetStepped();
			switch (num)
			{
			case 0:
				priceRange.min = 0.75f;
				priceRange.max = 0.85f;
				break;
			case 1:
				priceRange.min = 0.8f;
				priceRange.max = 0.9f;
				break;
			case 2:
				priceRange.min = 0.85f;
				priceRange.max = 0.95f;
				break;
			case 3:
				priceRange.min = 0.9f;
				priceRange.max = 1f;
				break;
			case 4:
				priceRange.min = 0.95f;
				priceRange.max = 1.05f;
				break;
			}
			// cmprice is the market price taken at the last initialisation or range update.
			float num4 = priceRange.GetStepped() * cmprice;
			float num5 = 0f;
			// Outer levels shift the amount by 35 % of the amount range's bandwidth, levels 1 and
			// 3 by 15 %, and level 2 keeps the drawn amount.
			if (num == 0 || num == 4)
			{
				num5 = amountRange.Bandwidth * 0.35f;
			}
			else if (num == 1 || num == 3)
			{
				num5 = amountRange.Bandwidth * 0.15f;
			}
			if (num5 != 0f)
			{
				// Levels 0 and 1 get smaller amounts, clamped into the range; levels 3 and 4 get
				// larger ones.
				if (num < 2)
				{
					num3 = amountRange.ClampStepped(num3 - num5);
				}
				else
				{
					num3 = amountRange.RoundStepped(num3 + num5);
				}
			}
			GlobalTools.LogInfo(g.tc.CurrentTime + ": GenerateContract level " + num + ", pricerange " + priceRange.ToString() + ", amount " + num3 + ", price " + num4 + " (AShift " + num5 + ")");
			Contract newContract = Contract.Factory(g.tc.CurrentTime, startDelay, num3, durationDays, num4, num2);
			// Post-increment keeps uniqueid one past the newest contract's id.
			newContract.UniqueID = uniqueid++;
			newContract.commid = comm.id;
			newContract.level = num;
			AddContract(newContract, !preventMessage);
		}

		public void RemoveContract(int whichid, bool donotify = true)
		{
			for (int i = 0; i < contracts.Count; i++)
			{
				if (contracts[i].UniqueID == whichid)
				{
					contracts.RemoveAt(i);
					break;
				}
			}
			if (donotify)
			{
				ContractUpdated();
			}
			// Raised even when no contract had the id, so listeners must tolerate unknown ids.
			ContractRemoved(whichid);
		}

		public void RemoveContract(Contract which, bool donotify = true)
		{
			RemoveContract(which.UniqueID, donotify);
		}

		private void DoExpireCheck(DateTime ctime)
		{
			// The next check is scheduled for the following midnight, not 24 hours after ctime.
			DateTime dateTime = new DateTime(ctime.Year, ctime.Month, ctime.Day);
			nextExpireCheck = dateTime.AddDays(1.0);
			List<Contract> list = new List<Contract>();
			foreach (Contract contract in contracts)
			{
				// Offers are removed once their start time has passed, so only contracts that have
				// not yet begun stay on the market.
				if (contract.Start < ctime)
				{
					list.Add(contract);
				}
			}
			foreach (Contract item in list)
			{
				RemoveContract(item, donotify: false);
			}
			if (list.Count > 0)
			{
				ContractUpdated();
			}
		}

		public void ContractUpdated()
		{
			this.OnContractUpdate?.Invoke();
		}

		private void ContractAdded(int uid)
		{
			this.OnContractAdded?.Invoke(uid);
		}

		private void ContractRemoved(int uid)
		{
			this.OnContractRemoved?.Invoke(uid);
		}
	}
}
