/*
 * A target that completes once the main company owns at least a given number of companies in one
 * region. CheckDone, GetDetails and GetDetailsValue find the main company the same way, using the
 * company itself or else its parent, and ask it for its count in the region. Once CheckDone sets
 * Done, later calls return true at once. SaveData and LoadData map the count and region id to the
 * editor's two text fields.
 */
using System;
using IndustryModel.Tool;
using IndustryModel.Data;
using IndustryModel.Setup;

namespace IndustryModel.Scenario
{
    [Serializable()]
    public class FieldCountIn : Target
    {
        /// <summary>
        /// Required count. It is compared with &gt;= against the region count, so a value of 2.5
        /// needs 3 companies.
        /// </summary>
        public float value;
        public string regionid;
        public FieldCountIn (float v, string reg, string lk="", string[] langdata=null) : base (lk,langdata)
        {
            value = v;
            regionid = reg;
        }

        public FieldCountIn () : base ()
        {}

        // Saveable Setup of values
        public override void SaveData(string in1, string in2, DateTime indate, string inres)
        {
            // Input that fails to parse keeps the previous count, so the target does not complete
            // on its next check.
            float newvalue;
            if (float.TryParse(in1, out newvalue))
                value = newvalue;
            regionid = in2;
        }

        // Loadable Setup of values
        public override void LoadData(out string in1, out string in2, out DateTime indate, out string inres)
        {
            in1 = value.ToString();
            in2 = regionid;
            indate = default(DateTime);
            inres = "";
        }
        // Caption for In1
        public override string CapIn1 { get { return "Number of Fields to own"; } }

        // Caption for In2
        public override string CapIn2 { get { return "RegionID to own them in"; } }

        /// <summary>
        /// Done does not reset: if the count later drops, the target stays complete. DoneAt keeps
        /// the time of the first check at which the count reached value.
        /// </summary>
        public override bool CheckDone(Company c, DateTime ctime)
        {
            if (State == TargetState.Done)
                return true;
            MainCompany mc;
            if (c is MainCompany) mc = c as MainCompany; else mc = c.parent;
            if (mc.regionCompanyCount(regionid) >= value)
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
                MainCompany mc;
                if (c is MainCompany) mc = c as MainCompany; else mc = c.parent;
                // Detail text is shown only while the target is Open. The region name is looked up
                // under the key "region_" plus the id.
                return Loca.Get("targetstate_fieldcountin_detail", mc.regionCompanyCount(regionid).ToString(), Loca.Get("region_" + regionid));
            }
            return "";
        }

        public override float GetDetailsValue(Company c, DateTime ctime)
        {
            MainCompany mc;
            if (c is MainCompany) mc = c as MainCompany; else mc = c.parent;
            // Returns the current count in every state, while GetDetails returns an empty string
            // once the target is no longer Open.
            return mc.regionCompanyCount(regionid);
        }

        public override string ToString()
        {
            return "[Target-FieldCountIn: " + GlobalTools.nf(value, "N0") + " in " + regionid + "]: LK = " + langkey;
        }

        public override object Clone()
        {
            return new FieldCountIn(value, regionid, langkey, langdata);
        }
    }
}
