/*
 * One typed amount of a Resource, optionally per time unit, read from and written to a resval XML
 * element.
 */
using System.Xml;


using IndustryModel.Setup;

namespace IndustryModel.Tool
{
    public class ResourceValue
    {
        public Resource type;
        public float val;
        public bool perTimeUnit;


        /// <summary>
        /// Accepts only nodes named resval and returns true for them; a missing type falls back to
        /// credits and val to 0, and ptu counts only when it is exactly "true". A node with another
        /// name logs a warning and a null node is ignored; both return false.
        /// </summary>
        public bool LoadFromNode(XmlNode x)
        {
            if (x != null)
            {
                if (x.Name == "resval")
                {
                    type = XmlTools.tryGetAttributeEnum(x.Attributes["type"], Resource.credits);
                    val = XmlTools.tryGetAttributeFloat(x.Attributes["val"], 0, true);
                    perTimeUnit = XmlTools.tryGetAttribute(x.Attributes["ptu"], "false") == "true";
                    return true;
                }
                else
                {
                    GlobalTools.LogWarning("ResVal.LFN: Node Name " + x.Name + " is not resval");
                }
            }
            return false;
        }

        public void Save(XmlWriter wr)
        {
            wr.WriteStartElement("resval");
            wr.WriteAttributeString("type", type.ToString());
            wr.WriteAttributeString("val", val.ToString());
            if (perTimeUnit)
            {
                wr.WriteAttributeString("ptu", "true");
            }
            wr.WriteEndElement();
        }

        public ResourceValue()
        {
            type = Resource.credits;
            val = 0;
            perTimeUnit = false;
        }

        public ResourceValue(Resource tp, float v, bool ptu = false)
        {
            type = tp;
            val = v;
            perTimeUnit = ptu;
        }

        /// <summary>
        /// If LoadFromNode returns false, the fields keep their language defaults.
        /// </summary>
        public ResourceValue(XmlNode x)
        {
            LoadFromNode(x);
        }
    }
}
