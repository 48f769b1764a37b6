/*
 * Describes one playable scenario: its commodity, images, bank balance limits and market settings,
 * plus the targets, scores, game-over conditions and custom world map that go with it. Simple
 * settings are stored as plain child elements. The four collections live in a nested serdata
 * object that XmlSerializer writes under "sdx". The public collection fields point to the same
 * objects as the serdata fields, so both must be set again whenever sd is replaced. Copy makes a
 * deep copy by saving to XML in memory and loading it back.
 */
using IndustryModel.Data;
using IndustryModel.Scenario;
using IndustryModel.Tool;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IndustryModel.Setup
{
    [Serializable]
    public class BaseScenario : AbstractXMLDataStorage
    {

        /// <summary>
        /// Holds the collections that XmlSerializer handles. LoadFromNode replaces it with a new
        /// object, and Save points its fields at the public ones before writing.
        /// </summary>
        private serdata sd;  // serialiser class
        public List<Target> target;  // Ziele zum Aktualisieren des Spiels
        public List<Score> score;   // Scores
        public List<Target> gameover;  // Wenn man hier eines erreicht hat in diesem Szenario verloren
        public SerializableStringDictionary<Region> worldmap;  // speziell bestückte Welt
        private const string DateTimeOffsetFormatString = "yyyy-MM-ddTHH:mm:sszzz";
        /// <summary>
        /// Resolved through BaseGameData.inst on every access. An unknown id is logged and gives
        /// null.
        /// </summary>
        public Commodity Commodity { get { if (BaseGameData.inst.commodity.ContainsKey(CommodityID)) return  BaseGameData.inst.commodity[CommodityID]; else {GlobalTools.LogError("BaseScenario: Unknown Commodity " + CommodityID); return null; } } }
        public string CommodityID {get;set;}
        public string Image {get;set;} // Bild für splashscreen
        public string Scene {get;set;}
        public string GameFile {get;set;} // Spieldatei zum Laden
        public bool Hidden {get;set;} // Ob Scenario im Scenariomenü erreichbar ist(zB.: Creditsscenario)
        public int StyleScore {get;set;}
        public int SortOrder {get;set;} // Sorting the scenarios in the main menu
        public bool DepletingReserve {get;set;}

        public float AccountBankWarning { get; set; }
        public float AccountBankShutdown { get; set; }
        public int AccountBankTimeout { get; set; } // Timeout in Days
        
        public float FixedTendency {get;set;} // Tendency for Event-created Tendencies
        public DateTime FixedUntil {get;set;} // until what day the tendency is fixed
        /// <summary>
        /// The constructor sets 52 to 108; LoadFromNode overwrites it only when a PriceThres
        /// element is present.
        /// </summary>
        public Range PriceThres { get; set; } // Boundaries for the private market price

        /// <summary>
        /// Turns the region's percentage settings into a factor, e.g. a ConstructionPerc of 120
        /// gives 1.2. A region missing from worldmap, or a resource not listed here, gives 1.
        /// Safety and maintenance factors apply only when production is false.
        /// </summary>
        public float GetBaseRegionMultiplier(Resource which, string region, bool production=true)
        {
            Region r;
            if (!worldmap.TryGetValue(region, out r))
                return 1;
            switch (which)
            {
                case Resource.constructionTime:
                    return r.ConstructionPerc/100f;
                case Resource.buyCost:
                    return r.PricePerc/100f;
                case Resource.safety:
                    return production ? 1 : r.SafetyPerc / 100f;
                case Resource.maint:
                    return production ? 1 : r.MaintPerc / 100f;
            }
            return 1;
        }

        public string Description {
            get {
                return Loca.Get("scenario_" + id + "_short");
            }
        }
        public string Caption {
            get {
                return Loca.Get("scenario_" + id);
            }
        }

        public string LongDescription {
            get {
                return Loca.Get("scenario_" + id + "_desc");
            }
        }

        public BaseScenario()
        {
            id = "noneset";
            CommodityID = "gravel";
            Image = "kies01";
            GameFile = "[GDD]start_kies01.igame";
            Scene = "kies01";
            Hidden = false;
            AccountBankWarning = 0;
            AccountBankShutdown = -1000000;
            AccountBankTimeout = 180;
            FixedTendency = 0.5f;
            StyleScore = 999999;
            SortOrder = 0;
            DepletingReserve = false;
            PriceThres = new Range(52,108);

            // The public fields share serdata's objects, so edits made through target, score,
            // gameover or worldmap are what Save writes.
            sd = new serdata(); // make sure lists are here for public
            target = sd.target;
            score = sd.score;
            gameover = sd.gameover;
            worldmap = sd.worldmap;
        }

        /// <summary>
        /// Because the copy goes through XML, it shares no collection objects with the original.
        /// Each value comes from the written XML, so a value Save leaves out falls back to
        /// LoadFromNode's default.
        /// </summary>
        public BaseScenario Copy()
        {
            BaseScenario s = new BaseScenario();
            MemoryStream ms = new MemoryStream();
            XmlWriter wr = new XmlTextWriter(ms, Encoding.UTF8);
            wr.WriteStartDocument();
            Save(wr);
            wr.WriteEndDocument();
            wr.Flush();
            // Rewinds so that XmlDocument reads from the start of what was just written.
            ms.Seek(0, SeekOrigin.Begin);

            XmlDocument doc = new XmlDocument();
            doc.Load(ms);
            // DocumentElement is the "scenario" element that Save wrote.
            s.LoadFromNode(doc.DocumentElement);
            wr.Close();

            return s;
        }

        public override void LoadFromNode(XmlNode x)
        {
            id = XmlTools.tryGetChild(x, "id");
            CommodityID = XmlTools.tryGetChild(x, "commodityid");
            Image = XmlTools.tryGetChild(x, "image");
            GameFile = XmlTools.tryGetChild(x, "gamefile");
            Scene = XmlTools.tryGetChild(x, "scene", "kies01");
            Hidden = XmlTools.tryGetChild(x, "hidden", "false") == "true";
            DepletingReserve = XmlTools.tryGetChild(x, "depletingreserve", "false") == "true";
            AccountBankWarning = XmlTools.tryGetChildFloat(x, "bankwarning", 0);
            AccountBankShutdown = XmlTools.tryGetChildFloat(x, "bankshutdown", -1000000);
            AccountBankTimeout = XmlTools.tryGetChildInt(x, "banktimeout", 180);
            StyleScore = XmlTools.tryGetChildInt(x, "stylescore", 999999);
            SortOrder = XmlTools.tryGetChildInt(x, "sortorder", 0);
            // A missing FixedTendency reads as 0 here, not the constructor's 0.5.
            FixedTendency = XmlTools.tryGetChildFloat(x, "FixedTendency", 0);
            // FixedUntil is stored as ticks; a missing value gives 0 ticks, which is
            // DateTime.MinValue.
            long ticks = XmlTools.tryGetChildLong(x, "FixedUntil", 0);
            FixedUntil = new DateTime(ticks);
            XmlNode xin = x.SelectSingleNode("PriceThres");
            if (xin != null)
                PriceThres.LoadFromNode(xin);

            // The fields are set again because ReadSerData returns a new serdata whose objects the
            // public fields must share.
            sd = ReadSerData(x);
            target = sd.target;
            score = sd.score;
            gameover = sd.gameover;
            worldmap = sd.worldmap;
        }

        [Serializable]
        public class serdata
        {
        public List<Target> target;  // Ziele zum Aktualisieren des Spiels
        public List<Score> score;   // Scores
        public List<Target> gameover;  // Wenn man hier eines erreicht hat in diesem Szenario verloren
        public SerializableStringDictionary<Region> worldmap;  // speziell bestückte Welt
            public serdata()
            {
                target = new List<Target>();
                score = new List<Score>();
                gameover = new List<Target>();
                worldmap = new SerializableStringDictionary<Region>();
        }
        }

        /// <summary>
        /// Reads two layouts. The newer one is an "sdx" element whose inner XML is the serialized
        /// serdata. The older one has separate targets, scores and gameovers elements; their
        /// contents are wrapped in a built-up serdata element so one deserializer handles both. The
        /// older layout has no world map, so worldmap stays as the empty dictionary the serdata
        /// constructor creates.
        /// </summary>
        private serdata ReadSerData(XmlNode x)
        {
            XmlNode xs = x.SelectSingleNode("sdx");
            XmlTextReader xr;
            if (xs == null) { // alter Stil
                // Construct <serdata><target>...</target><score>....</scorre></serdata>
                StringBuilder sb = new StringBuilder("<serdata>\n");
                xs = x.SelectSingleNode("targets/ArrayOfTarget");
                if (xs != null)
                    sb.Append("<target>").Append(xs.InnerXml).Append("</target>");
                xs = x.SelectSingleNode("scores/ArrayOfScore");
                if (xs != null)
                    sb.Append("<score>").Append(xs.InnerXml).Append("</score>");
                xs = x.SelectSingleNode("gameovers/ArrayOfTarget");
                if (xs != null)
                    sb.Append("<gameover>").Append(xs.InnerXml).Append("</gameover>");
                sb.Append("</serdata>");
                xr = new XmlTextReader(new StringReader(sb.ToString()));
            }
            else {
                // The inner XML of sdx is the serdata element that WriteSerData wrote inside it.
                xr = new XmlTextReader(new StringReader(xs.InnerXml));
            }
            xr.DtdProcessing = DtdProcessing.Prohibit;

            XmlSerializer serializer = new XmlSerializer(typeof (serdata));
            return (serdata)serializer.Deserialize(xr);
        }
        /// <summary>
        /// The serialized serdata is wrapped in the named element; ReadSerData reads it back
        /// through that element's InnerXml.
        /// </summary>
        private void WriteSerData(XmlWriter wr, string name)
        {
            wr.WriteStartElement(name);
            XmlSerializer serializer = new XmlSerializer(typeof(serdata));
            serializer.Serialize(wr, sd);
            wr.WriteEndElement();
        }

        /// <summary>
        /// Rebuilds worldmap from scratch for each region in GlobalTools.worldregions. A region
        /// without a regdef entry or a region-to-field mapping is logged and left out. Each region
        /// gets one MapSite per site default, all producing this scenario's commodity, placed at
        /// the default's x and y cut down to whole numbers.
        /// </summary>
        public void RandomizeWorldMap(BaseGameData bgd, float depositmult=1, float yielddelta=0)
        {
            string[] regs = IndustryModel.Tool.GlobalTools.worldregions;
            // Clearing happens before the loop, so a skipped region is missing from the map rather
            // than keeping its old data.
            worldmap.Clear();

            Dictionary<string, string[]> region2fields = GlobalTools.GetRegionToField();
            Dictionary<string, float[]> defaults = GlobalTools.GetRegionDefaults();

            foreach (string r in regs) {
                Region itreg = new Region(r);

                if (!bgd.regdef.ContainsKey(r)) {
                    GlobalTools.LogWarning("Missing defaults for Region " + r + ", skipping");
                    continue;
                }
                itreg.InitMult(defaults[r]);

                if (!region2fields.ContainsKey(r)) {
                    GlobalTools.LogWarning("Missing regionToField for Region " + r + ", skipping");
                    continue;
                }
                SiteDefault[] goodsField = bgd.regdef[r].site;
                itreg.sites = new MapSite[goodsField.Length];
                for (int i = 0; i < goodsField.Length; i++) {
                    itreg.sites[i] = new MapSite();
                    // Uses the Commodity property, which looks up BaseGameData.inst, not the bgd
                    // argument.
                    itreg.sites[i].commodity = Commodity;
                    itreg.sites[i].InitializeSite(region2fields[r], depositmult, yielddelta);
                    itreg.sites[i].SetMapData(r, (int) goodsField[i].x, (int) goodsField[i].y, "");
                }

                worldmap.Add(itreg.id, itreg);
            }

        }
        /// <summary>
        /// Floats are written with the invariant culture, so decimal separators survive the round
        /// trip. Hidden and depletingreserve are written only when true; when they are missing,
        /// LoadFromNode falls back to "false".
        /// </summary>
        public override void Save(XmlWriter wr)
        {
            wr.WriteStartElement("scenario");
            wr.WriteElementString("id", id);
            wr.WriteElementString("commodityid", CommodityID);
            wr.WriteElementString("image", Image);
            wr.WriteElementString("gamefile", GameFile);
            wr.WriteElementString("scene", Scene);
            wr.WriteElementString("bankwarning", AccountBankWarning.ToString(CultureInfo.InvariantCulture));
            wr.WriteElementString("bankshutdown", AccountBankShutdown.ToString(CultureInfo.InvariantCulture));
            wr.WriteElementString("banktimeout", AccountBankTimeout.ToString());
            wr.WriteElementString("stylescore", StyleScore.ToString());
            wr.WriteElementString("sortorder", SortOrder.ToString());
            if (DepletingReserve) wr.WriteElementString("depletingreserve", "true");
            wr.WriteElementString("FixedTendency", FixedTendency.ToString(CultureInfo.InvariantCulture));
            wr.WriteElementString("FixedUntil", FixedUntil.Ticks.ToString());
            PriceThres.Save(wr, "PriceThres");

            // The public fields may have been set to other objects, so sd takes their current
            // references before it is serialized.
            sd.target = target;
            sd.score = score;
            sd.gameover = gameover;
            sd.worldmap = worldmap;
            WriteSerData(wr, "sdx");

            if (Hidden) wr.WriteElementString("hidden", "true");
            wr.WriteEndElement();
        }
    }
}
