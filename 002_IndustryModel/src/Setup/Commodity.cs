/*
 * Describes a tradable commodity. It holds ranges for yield, price, demand, demand and supply
 * modifiers and reserve, plus the chain of resources needed to build its companies. LoadFromNode
 * and Save map the ranges to child elements with short names ("ppu" for the price). The production
 * chain is stored as a list of resource elements. The text properties look up localization keys
 * built from the id.
 */
using System.Xml;
using System.Collections.Generic;
using IndustryModel.Tool;
using System;

namespace IndustryModel.Setup
{
    /// <summary>
    /// Commodity handles what is required/needed for it, basically what you produce/make money with.
    /// </summary>
    [Serializable()]
    public class Commodity : AbstractXMLDataStorage
    {
        // Range values for different regions
        public Range yield;  // Ausbeute in Tonnen
        public Range pricePerUnit;
        public Range demand;        // demand
        public Range demandMod;
        public Range supplyMod;
        public Range reserve;  //   Max reserve and per-start reserve
        /// <summary>
        /// Each instance holds its own array, cloned from GlobalTools.ProductionChain, so changing
        /// it does not affect the global default.
        /// </summary>
        public Resource[] productionChain; // which resources are required to build the companies

        public Commodity() {
            id = "none";
            yield = new Range(0, 1f);
            pricePerUnit = new Range(0, 1);
            demand = new Range(0,1000000);
            demandMod = new Range(0,10000);
            supplyMod = new Range(0,10000);
            reserve = new Range(10000, 1000000);
            // Reserve ranges from 10000 to 1000000 by default, with a step of 1000.
            reserve.step = 1000;
            productionChain = (Resource[]) GlobalTools.ProductionChain.Clone();
        }

        public string Caption {
            get {
                return Loca.Get("commodity_" + id + "_caption");
            }
        }

        public string Description {
            get {
                return Loca.Get("commodity_" + id + "_description");
            }
        }
        
        public string UnitShort {
            get {
                return Loca.Get("commodity_" + id + "_unit_short");
            }
        }
        public string Unit {
            get {
                return Loca.Get("commodity_" + id + "_unit");
            }
        }

        public override void LoadFromNode(XmlNode data)
        {
            id = XmlTools.tryGetChild(data, "id");
            yield.LoadFromNode(data.SelectSingleNode("yield"));
            pricePerUnit.LoadFromNode(data.SelectSingleNode("ppu"));
            demand.LoadFromNode(data.SelectSingleNode("demand"));
            demandMod.LoadFromNode(data.SelectSingleNode("demandmod"));
            supplyMod.LoadFromNode(data.SelectSingleNode("supplymod"));
            reserve.LoadFromNode(data.SelectSingleNode("reserve"));
            XmlNodeList xl = data.SelectNodes("productionchain/resource");
            List<Resource> li = new List<Resource>();
            if (xl.Count > 0) {
                Resource r;
                foreach (XmlNode xn in xl) {
                    // A name that cannot be parsed falls back to credits, and credits entries are
                    // discarded, so credits never appears in a loaded chain. For example, three
                    // entries where one is misspelled and one is credits load as a one-element
                    // chain.
                    r = XmlTools.tryParseEnum(xn.InnerText, Resource.credits);
                    if (r != Resource.credits)
                        li.Add(r);
                }
            }
            
            // An empty or fully discarded chain falls back to a fresh clone of the global default.
            if (li.Count == 0)
                productionChain = (Resource[]) GlobalTools.ProductionChain.Clone();
            else
                productionChain = li.ToArray();
        }

        public override void Save(XmlWriter wr)
        {
            wr.WriteStartElement("Commodity");

            wr.WriteElementString("id", id);
            yield.Save(wr, "yield");
            pricePerUnit.Save(wr, "ppu");
            demand.Save(wr, "demand");
            demandMod.Save(wr, "demandmod");
            supplyMod.Save(wr, "supplymod");
            reserve.Save(wr, "reserve");
            wr.WriteStartElement("productionchain");
            foreach (Resource r in productionChain) {
                wr.WriteElementString("resource", r.ToString());
            }
            wr.WriteEndElement();
            wr.WriteEndElement();
        }

        public override string ToString()
        {
            // Shows the localized caption instead of the id.
            return Caption;
        }
    }
}
