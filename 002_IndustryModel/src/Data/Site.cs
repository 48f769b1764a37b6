/*
 * Base record for a location and its resource, with CompanySite and MapSite listed as XmlInclude
 * subtypes. The commodity object is not serialized; the CommodityID property is, and setting it
 * looks the commodity up again in BaseGameData.inst.commodity. InitializeSite randomizes yield,
 * pumps and obstacles, and CopyTo transfers map and resource values to another site.
 */
using System;
using System.Xml.Serialization;
using IndustryModel.Setup;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
    [Serializable]
    [XmlInclude(typeof(CompanySite))]
    [XmlInclude(typeof(MapSite))]
    public class Site
    {
        [NonSerialized, XmlIgnore]
        public Commodity commodity;
        public string Region;
        public int PositionX;
        public int PositionY;



        private string _scene;
        /// <summary>
        /// The getter returns "" without a commodity. The setter logs an unknown id and keeps the
        /// previous commodity.
        /// </summary>
        public string CommodityID { 
            get { 
                if (commodity == null) return "";
                return commodity.id; 
            } set {
                if (BaseGameData.inst.commodity.ContainsKey(value))
                    commodity = BaseGameData.inst.commodity[value];
                else
                    GlobalTools.LogError("Site: unknown commodityID "+value);
            } 
        }
        public double InitialReserve;
        public float InitialYield;
        public int ObstacleCount;
        public int MaxPumps;

        public Site()
        {
            commodity = null;
            Scene = "oil_desert_01";
        }

        /// <summary>
        /// Needs commodity set; the yield is clamped after adding yielddelta. MaxPumps falls in 2
        /// to 4 and ObstacleCount in 0 to 3, since the upper bounds of Next are exclusive.
        /// </summary>
        public virtual void InitializeSite(float yielddelta = 0f)
        {
            InitialYield = commodity.yield.Clamp(commodity.yield.Get() + yielddelta);
            MaxPumps = GlobalTools.RandGen.Next(2,5);
            ObstacleCount = GlobalTools.RandGen.Next(0,4);
        }

        public virtual void SetMapData(string reg, int posx, int posy, string sc="")
        {
            Region = reg;
            PositionX = posx;
            PositionY = posy;
            // An empty sc keeps the current scene.
            if (sc != "")
                Scene = sc;
        }

        /// <summary>
        /// Region "north" at 3,7 gives "north_3_7".
        /// </summary>
        public string ID { get { return Region+"_"+PositionX+"_"+PositionY; } }
        public string Scene {
            get {
                // A stored "desert_02" reads back as "oil_desert_02", while values that already
                // start with "oil_" are left unchanged.
                if (_scene.StartsWith("oil_")) return _scene;
                return "oil_"+_scene;
            } 
            set {
                _scene = value;
            }

        }

        public void CopyTo(Site s)
        {
            s.SetMapData(Region, PositionX, PositionY, Scene);
            s.InitialReserve = InitialReserve;
            s.InitialYield = InitialYield;
            s.ObstacleCount = ObstacleCount;
            s.MaxPumps = MaxPumps;
            // The commodity is copied by id lookup, so an unknown id is only logged.
            s.CommodityID = CommodityID;
        }
    }
}
