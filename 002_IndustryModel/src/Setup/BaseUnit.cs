/*
 * Describes one kind of unit that can be built. It holds costs, build time, decay, type, images,
 * commodity, and lists of resource values for prerequisites, upkeep and displayed properties.
 * LoadFromNode and Save map these to a "BaseUnit" XML element. The text properties build
 * localization keys from the id. The commodity is kept as a reference found through
 * BaseGameData.inst, so commodities must already be loaded when units are read.
 */
using System.Collections.Generic;
using System.Xml;
using IndustryModel.Tool;

namespace IndustryModel.Setup
{
    public class BaseUnit : AbstractXMLDataStorage
    {
        // Basisinformation zu einheiten

        public List<ResourceValue> prerequisite;  // zum überprüfen, ob die Anforderungen für die Einrichtung gegeben sind
        public List<ResourceValue> statusConsumption;  // verbrauch von resourcen für erhalt
        public float statusChange;  // buildingdurability-verfall pro tick
        public List<ResourceValue> property;   // für ausgabe bestimmter eigenschaften
        public float creationCost;    // kosten für erstellung
        public float creationTime;    // dauer für erstellung
        public UnitType type;
        public string image;   // icon
        public string model;   // 3d model
        public string factCapLangkey;
        public string brandLangkey;
        /// <summary>
        /// Null means the unit belongs to no commodity; CommodityID then reports "general".
        /// </summary>
        public Commodity commodity;

        public BaseUnit()
        {
            prerequisite = new List<ResourceValue>();
            statusConsumption = new List<ResourceValue>();
            property = new List<ResourceValue>();
            type = UnitType.machine;
            id = "--noid--";
        }

        /// <summary>
        /// hier wird der Resource value node vom XML Tree in die richtigen Listen ausgelesen
        /// </summary>
        private void ReadList(XmlNodeList ls, out List<ResourceValue> l) 
        {
            // The list's capacity is set to the node count. An entry whose LoadFromNode returns
            // false is dropped, and the same ResourceValue is reused for the next node. A new one
            // is created only after a successful add, so no list entry is shared.
            l = new List<ResourceValue>(ls.Count);
            ResourceValue rv = new ResourceValue();
            foreach (XmlNode xn in ls) {
                if (rv.LoadFromNode(xn)) {
                    l.Add(rv);
                    rv = new ResourceValue();
                }
            }
        }
        private void WriteList(XmlWriter wr, string elname, List<ResourceValue> ls)
        {
            wr.WriteStartElement(elname);
            foreach (ResourceValue rv in ls) {
                rv.Save(wr);
            }
            wr.WriteEndElement();
        }


        public string CaptionKey
        {
            get {
                return "unit_" + id + "_caption";
            }
        }

        /// <summary>
        /// With a brand key set, this returns the localized text. Without one, it returns the
        /// string "unit_" + id + "_brand" as is, with no Loca lookup.
        /// </summary>
        public string Brand {
            get {
                if (!string.IsNullOrEmpty(brandLangkey))
                    return Loca.Get(brandLangkey);
                return "unit_" + id + "_brand";
            }
        }

        public string Caption
        {
            get {
                return Loca.Get(CaptionKey);
            }
            set
            {
                // Writes under the same key that CaptionKey builds.
                Loca.Set("unit_" + id + "_caption", value);
            }
        }

		public string DescriptionKey
		{
			get {
                return "unit_" + id + "_description";
			}
		}

        public string Description {
			get {
				return Loca.Get("unit_" + id + "_description");
			}
			set
			{
				Loca.Set("unit_" + id + "_description", value);
			}
		}
       
        public string FactCaption
        {
            get
            {
                // On load, factCapLangkey defaults to "unit_" + id + "_factcap" when the element
                // is missing.
                return Loca.Get(factCapLangkey);
            }
        }
        public string FactDataKey {
            get {
                return "unit_" + id + "_factdata";
            }
        }
        public string FactData {
            get {
                return Loca.Get(FactDataKey);
            }
        }
        
        public string CommodityID {
            get {
                if (commodity == null) return "general";
                return commodity.id;
            }
            // With no BaseGameData loaded, the current commodity is kept. The string "null" or an
            // unknown id clears it.
            set {
                if (BaseGameData.inst == null) return; // With no data loaded it won't work
                if (value != "null" && BaseGameData.inst.commodity.ContainsKey(value))
                    commodity = BaseGameData.inst.commodity[value];
                else
                    commodity = null;
            }
        }

		public override void LoadFromNode(XmlNode x)
        {
            id = XmlTools.tryGetChild(x, "id");
            image = XmlTools.tryGetChild(x, "image");
            model = XmlTools.tryGetChild(x, "model");
            creationCost = XmlTools.tryGetChildFloat(x, "creationCost", 0);
            creationTime = XmlTools.tryGetChildFloat(x, "creationTime", 0);
            statusChange = XmlTools.tryGetChildFloat(x, "statusChange", 0);
            // A missing type reads as building, while the constructor uses machine.
            type = XmlTools.tryGetChildEnum<UnitType>(x, "type", UnitType.building);
            brandLangkey = XmlTools.tryGetChild(x, "brand");
            // The default "null" makes the CommodityID setter clear the commodity.
            CommodityID = XmlTools.tryGetChild(x, "commodityid", "null");
            // The default key uses the id read at the top, so id must be read before this line.
            factCapLangkey = XmlTools.tryGetChild(x, "factCapLangkey", "unit_" + id + "_factcap");

            // Each ReadList call replaces the list the constructor created with a new one.
            ReadList(x.SelectNodes("prerequisite/resval"), out prerequisite);
            ReadList(x.SelectNodes("statusconsumption/resval"), out statusConsumption);
            ReadList(x.SelectNodes("property/resval"), out property);
        }

        public override void Save(XmlWriter wr)
        {
            wr.WriteStartElement("BaseUnit");
            wr.WriteElementString("id", id.ToString());
            wr.WriteElementString("type", type.ToString());
            // A missing commodity is written as "null", which the CommodityID setter turns back
            // into no commodity on load.
            wr.WriteElementString("commodityid", commodity != null ? commodity.id : "null");
            wr.WriteElementString("factCapLangkey", factCapLangkey);
            wr.WriteElementString("creationCost", creationCost.ToString());
            wr.WriteElementString("creationTime", creationTime.ToString());
            wr.WriteElementString("statusChange", statusChange.ToString());
            wr.WriteElementString("brand", brandLangkey);
            // Image and model are left out when empty; on load, tryGetChild then supplies its
            // value for a missing child.
            if(!string.IsNullOrEmpty(image))
                wr.WriteElementString("image", image);
            if(!string.IsNullOrEmpty(model))
                wr.WriteElementString("model", model);
			WriteList(wr, "prerequisite", prerequisite);
			WriteList(wr, "statusconsumption", statusConsumption);
			WriteList(wr, "property", property);

            wr.WriteEndElement();

        }
    }
}
