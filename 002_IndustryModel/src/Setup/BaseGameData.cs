/*
 * Holds the game's setup data (units, commodities, scenarios, events, region defaults,
 * achievements, region choices and help) and reads or writes it as one XML tree. The keyed
 * collections are filled from nodes and indexed by each entry's id. The constructor publishes the
 * newest instance through the static inst field. BaseScenario and BaseUnit read that field to
 * resolve commodity ids, so an instance must exist before those lookups.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using IndustryModel.Tool;
using IndustryModel.Event;
using IndustryModel.Data;

namespace IndustryModel.Setup
{
    public class BaseGameData : AbstractXMLDataStorage
    {
        public global::System.Collections.Generic.Dictionary<string, BaseUnit> baseunit;
        public Dictionary<string, Commodity> commodity;
        public Dictionary<string, BaseScenario> scenario;
        public Dictionary<string, BaseEvent> eventlist;
        public SerializableStringDictionary<List<string>> regionchoice;
        public SerializableStringDictionary<Achievement> achievement;
        public SerializableStringDictionary<RegionDefault> regdef;
        public HelpSystem help;

        public GlobalSettings gs;
        /// <summary>
        /// The most recently constructed instance; each new BaseGameData replaces it.
        /// </summary>
        public static BaseGameData inst;

        public BaseGameData()
        {
            baseunit = new Dictionary<string, BaseUnit>();
            commodity = new Dictionary<string, Commodity>();
            scenario = new Dictionary<string, BaseScenario>();
            eventlist = new Dictionary<string, BaseEvent>();
            achievement = new SerializableStringDictionary<Achievement>();
            regionchoice = new SerializableStringDictionary<List<string>>();
            regdef = new SerializableStringDictionary<RegionDefault>();
            help = new HelpSystem();
            gs = new GlobalSettings();
            inst = this;
        }

        /// <summary>
        /// Löscht nur die Einheiten-Liste
        /// </summary>
        public void ClearData()
        {
            // Only the unit dictionary is emptied; commodities, scenarios and the other
            // collections keep their entries.
            baseunit.Clear();
        }

        /// <summary>
        /// Commodities are read before units because BaseUnit resolves its commodity id through
        /// BaseGameData.inst.commodity while it loads. This only works when this object is the
        /// current inst. Loading adds to what is already there and does not clear first.
        /// </summary>
        public override void LoadFromNode(XmlNode x)
        {
            XmlNodeList nl;

            nl = x.SelectNodes("commodities/Commodity");
            ReadDic<Commodity>(commodity, nl);

            nl = x.SelectNodes("units/BaseUnit");
            ReadDic<BaseUnit>(baseunit, nl);

            nl = x.SelectNodes("scenarios/scenario");
            ReadDic<BaseScenario>(scenario, nl);

            nl = x.SelectNodes("events/BaseEvent");
            ReadDic<BaseEvent>(eventlist, nl);

            ReadSerDic<RegionDefault>(regdef, x.SelectSingleNode("regdef"));

            ReadSerDic<Achievement>(achievement, x.SelectSingleNode("achievement"));

            ReadSerDic<List<string>>(regionchoice, x.SelectSingleNode("regchoice"));

            help.LoadFromNode(x.SelectSingleNode("help"));
        }

        /// <summary>
        /// A null or empty node list leaves the dictionary unchanged. When two nodes have the same
        /// id, the later one overwrites the earlier.
        /// </summary>
        private void ReadDic<T>(Dictionary<string, T> dic, XmlNodeList xl) where T:AbstractXMLDataStorage, new()
        {
            if (xl == null || xl.Count == 0) {
                return;
            }
            foreach (XmlNode n in xl) {
                T a = new T();
                a.LoadFromNode(n);
                dic[a.id] = a;
            }
        }

        /// <summary>
        /// A missing element leaves the dictionary as it was.
        /// </summary>
        private void ReadSerDic<T>(SerializableStringDictionary<T> dic, XmlNode xlx)
        {
            if (xlx != null) {
                XmlNodeReader xnr = new XmlNodeReader(xlx);
                // A new XmlNodeReader starts before its node, so this first Read puts it on the
                // element itself before ReadXml consumes it.
                xnr.Read();  // Move to data inside base node of xkx
                dic.ReadXml(xnr);
            }
        }

        private void WriteDic<T>(XmlWriter wr, Dictionary<string, T> dic, string elname) where T: AbstractXMLDataStorage
        {
            wr.WriteStartElement(elname);
            foreach (T u in dic.Values) {
                u.Save(wr);
            }
            wr.WriteEndElement();
        }

        private void WriteSerDic<T>(XmlWriter wr, SerializableStringDictionary<T> dic, string elname)
        {
            wr.WriteStartElement(elname);
            dic.WriteXml(wr);
            wr.WriteEndElement();
        }

        /// <summary>
        /// The element names match the XPath paths LoadFromNode selects, since BaseUnit, Commodity
        /// and BaseScenario write "BaseUnit", "Commodity" and "scenario". Units are written before
        /// commodities, but loading selects by path, so the order in the file does not affect what
        /// is read.
        /// </summary>
        public override void Save(XmlWriter wr)
        {
            wr.WriteStartElement("basegamedata");

            WriteDic<BaseUnit>(wr, baseunit, "units");

            WriteDic<Commodity>(wr, commodity, "commodities");

            WriteDic<BaseScenario>(wr, scenario, "scenarios");

            WriteDic<BaseEvent>(wr, eventlist, "events");

            WriteSerDic<RegionDefault>(wr, regdef, "regdef");

            WriteSerDic<Achievement>(wr, achievement, "achievement");

            WriteSerDic<List<string>>(wr, regionchoice, "regchoice");

            help.Save(wr, "help");


            wr.WriteEndElement();
        }
    }
}
