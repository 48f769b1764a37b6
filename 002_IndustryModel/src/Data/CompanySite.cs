/*
 * Stores a company's extraction site: its reserve, map obstacles, per-progress counters and a
 * yield-efficiency field over site coordinates. The efficiency field is built by
 * InitializeEfficiency from random sources. GetEfficiencyAtPosition sums each source's linear
 * falloff at a point. GetKnownEfficiencyAtPosition reports that value only where a prospect circle
 * added through AddProspectPosition covers the point. Reset rewinds the reserve and clears both
 * initialized flags so the caller rebuilds progress and efficiency data.
 */
using System;
using System.Collections.Generic;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;
using IndustryModel.Unit;

namespace IndustryModel.Data
{
	public class CompanySite : Site
	{
		public enum ProgressType
		{
			Field1,
			Field2,
			Field3,
			Field4,
			Field5,
			Field1Drill,
			Field2Drill,
			Field3Drill,
			Field4Drill,
			Field5Drill,
			Logistics,
			Refinery,
			Storage,
			Safety,
			Maint,
			HQ,
			PR,
			Deco1,
			Deco2,
			Deco3,
			MACHINE_COUNT, WORKER_COST, TRUCK_COUNT, CASH_BUILDINGS, STORAGE_LEVEL, COMPUTER_BUILDINGS,
			AIR_QUALITY, WATER_QUALITY, SOIL_QUALITY
		}

		/// <summary>
		/// A value type, so the uid generated by CheckUID is kept only when the property runs on a
		/// stored variable such as an obstacles array element; on a temporary copy each access can
		/// yield a fresh Guid.
		/// </summary>
		public struct Obstacle
		{
			public SingleUnit.Vector3 position;

			public int rotation;

			public string type;

			public bool IsBig;

			public string uid;

			public string UniqueID
			{
				get
				{
					CheckUID();
					return uid;
				}
			}

			public void CheckUID()
			{
				if (string.IsNullOrEmpty(uid))
				{
					uid = Guid.NewGuid().ToString("D");
				}
			}
		}

		public struct EPos
		{
			public float x;

			public float y;

			public float dist;

			public EPos(float _x, float _y, float d)
			{
				x = _x;
				y = _y;
				dist = d;
			}

			/// <summary>
			/// Linear falloff from 1 at the centre to 0 at dist, for example dist 10 and a point 4
			/// away gives (10 - 4) / 10 = 0.6; beyond dist it returns 0.
			/// </summary>
			public float eff(float x1, float y1)
			{
				float num = (float)Math.Sqrt((x - x1) * (x - x1) + (y - y1) * (y - y1));
				if (num > dist)
				{
					return 0f;
				}
				return (dist - num) / dist;
			}
		}

		public CompanySite.Obstacle[] obstacles;

		private double _reserve;

		public bool efficiencyInitialized;

		public CompanySite.EPos[] efficiencyPosition;

		public List<CompanySite.EPos> prospectPosition;

		public bool progressSetInitialized;

		/// <summary>
		/// One slot per ProgressType value, indexed by the enum's integer cast in GetProgressSet
		/// and SetProgressSet.
		/// </summary>
		public int[] progressSet;

		public double ResourceExtracted { get; set; }

		public float yield => InitialYield;

		public double CurrentReserve
		{
			get
			{
				return _reserve;
			}
			set
			{
				if (_reserve != value)
				{
					_reserve = value;
				}
			}
		}

		public int GetProgressSet(ProgressType pt)
		{
			return progressSet[(int)pt];
		}

		public void SetProgressSet(ProgressType pt, int val)
		{
			progressSet[(int)pt] = val;
		}

		public override void InitializeSite(float yielddelta = 0f)
		{
			base.InitializeSite(yielddelta);
		}

		/// <summary>
		/// Only the flags are cleared, not the arrays, so old efficiency sources still count until
		/// InitializeEfficiency runs again.
		/// </summary>
		public void Reset()
		{
			CurrentReserve = InitialReserve;
			progressSetInitialized = false;
			efficiencyInitialized = false;
		}

		public CompanySite()
		{
			// Sized from the enum so that adding a ProgressType member grows the array without
			// further changes.
			progressSet = new int[Enum.GetValues(typeof(ProgressType)).Length];
			for (int i = 0; i < progressSet.Length; i++)
			{
				progressSet[i] = 0;
			}
			progressSetInitialized = false;
			efficiencyInitialized = false;
			prospectPosition = new List<EPos>();
		}

		/// <summary>
		/// Replaces any previous sources with cnt new ones; each coordinate and radius is drawn
		/// independently from its Range.
		/// </summary>
		public void InitializeEfficiency(Range xpos, Range ypos, Range distance, int cnt)
		{
			efficiencyPosition = new EPos[cnt];
			for (int i = 0; i < cnt; i++)
			{
				efficiencyPosition[i] = new EPos(xpos.GetStepped(), ypos.GetStepped(), distance.GetStepped());
			}
			efficiencyInitialized = true;
		}

		public float GetKnownEfficiencyAtPosition(float x, float y)
		{
			float num = 0f;
			for (int i = 0; i < prospectPosition.Count; i++)
			{
				num += prospectPosition[i].eff(x, y);
			}
			// A prospect contributes only when the point lies strictly inside its radius, because
			// eff is 0 at exactly dist; otherwise -1 signals an unknown value.
			if ((double)num > 0.0)
			{
				return GetEfficiencyAtPosition(x, y);
			}
			return -1f;
		}

		public void AddProspectPosition(float x, float y, float range)
		{
			prospectPosition.Add(new EPos(x, y, range));
		}

		public float GetEfficiencyAtPosition(float x, float y)
		{
			float num = 0f;
			if (efficiencyPosition != null && efficiencyPosition.Length != 0 && efficiencyInitialized)
			{
				for (int i = 0; i < efficiencyPosition.Length; i++)
				{
					num += efficiencyPosition[i].eff(x, y);
				}
			}
			// The summed falloffs are clamped to 0.5..1, so an uninitialized field, or a point far
			// from every source, still yields 0.5, and overlapping sources cannot exceed 1.
			num = Math.Max(0.5f, Math.Min(1f, num));
			return num;
		}
	}
}
