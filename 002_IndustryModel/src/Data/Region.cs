/*
 * Region holds a region's access cost, four percentage multipliers and its map sites, with a
 * localized caption built from its id. RegionCompanyData stores one company's state in one region:
 * whether it has access, commodity storage and logged sales and contract amounts. SiteDefault and
 * RegionDefault are plain position and factor records whose ToString output is for reading in
 * logs.
 */
using System;
using System.Linq;
using System.Text;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
    [Serializable]
    public class Region
    {
        public string id;
        public float AccessCost;
        public float MaintPerc;
        public float SafetyPerc;
        public float ConstructionPerc;
        public float PricePerc;
        public MapSite[] sites;
        public string LangKey {
            get {
                return "region_" + id;
            }
        }
        public string Caption {
            get {
                return Loca.Get(LangKey);
            }
        }

        /// <summary>
        /// Multipliers start at 100. AccessCost is a random 3 to 14 million, because the upper
        /// bound of Next is exclusive.
        /// </summary>
        public Region() {
            id = "--none--";
            MaintPerc = 100;
            SafetyPerc = 100;
            ConstructionPerc = 100;
            PricePerc = 100;
            AccessCost = 1000000f * GlobalTools.RandGen.Next(3,15);
        }

        /// <summary>
        /// A cost of 0 picks the same random range as the parameterless constructor. This
        /// constructor leaves the four multipliers at 0 until InitMult sets them.
        /// </summary>
        public Region(string _id, float cost = 10000000f)
        {
            id = _id;
            if (cost == 0f)
            {
                AccessCost = 1000000f * GlobalTools.RandGen.Next(3,15);
            } else {
                AccessCost = cost;
            }
        }


        /// <summary>
        /// Expects at least four entries, in the order construction, price, maintenance, safety.
        /// </summary>
        public void InitMult(float[] defs)
        {
            ConstructionPerc = defs[0];
            PricePerc = defs[1];
            MaintPerc = defs[2];
            SafetyPerc = defs[3];
        }

        /// <summary>
        /// Deep copy: every site is cloned through MapSite.Clone, so sites must not be null. new
        /// Region() still draws one random access cost, which is then overwritten.
        /// </summary>
        public Region Clone()
        {
            Region newreg = new Region();
            newreg.id = id;
            newreg.AccessCost = AccessCost;
            newreg.MaintPerc = MaintPerc;
            newreg.SafetyPerc = SafetyPerc;
            newreg.ConstructionPerc = ConstructionPerc;
            newreg.PricePerc = PricePerc;
            newreg.sites = new MapSite[this.sites.Length];
            for (int i = 0; i < newreg.sites.Length; i++) {
                newreg.sites[i] = this.sites[i].Clone();
            }
            return newreg;
        }
    }


    [Serializable]
    public class RegionCompanyData
    {
        public string id;
        public bool hasAccess;
        public SerializableStringDoubleDic commodityStorage;
        public double logCommSold;
        public double logCommContracts;


        public RegionCompanyData()
        {
            hasAccess = false;
            id = "-unset-";
            logCommSold = 0;
            logCommContracts = 0;
            commodityStorage = new SerializableStringDoubleDic();
        }



        public RegionCompanyData(bool hasacc, string regionid)
        {
            hasAccess = hasacc;
            id = regionid;
            logCommSold = 0;
            logCommContracts = 0;
            commodityStorage = new SerializableStringDoubleDic();
        }

        /// <summary>
        /// A missing id is stored with 0 and 0 is returned, so reading also adds the key.
        /// </summary>
        public double GetStorage(string id)
        {
            double quant = 0;
            if (!commodityStorage.TryGetValue(id, out quant)) {
                commodityStorage[id] = quant;
            }
            return quant;
        }

        public void SetStorage(string id, double val)
        {
            commodityStorage[id] = val;
        }
    }

    [Serializable]
    public class SiteDefault
    {
        public float x;
        public float y;

        public SiteDefault()
        {
        }

        public override string ToString()
        {
            return string.Format("[SiteDef {0}/{1}]", x, y);
        }
    }

    [Serializable]
    public class RegionDefault
    {
        public string id;
        public float factor;
        public SiteDefault[] site;

        public RegionDefault()
        {
            id = "none";
            factor = 1.0f;
        }

        /// <summary>
        /// With no sites and default values this gives "[RegDef x1 'none': ---]"; otherwise each
        /// site is listed followed by ", ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (site == null || site.Length == 0)
                sb.Append("---");
            else
                foreach (SiteDefault sd in site)
                    sb.Append(sd.ToString()).Append(", ");
            return string.Format("[RegDef x{2} '{0}': {1}]", id, sb.ToString(), factor);
        }
    }
}
