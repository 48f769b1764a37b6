/*
 * Abstract base for objects with a string id; subclasses must load themselves from an XmlNode and
 * save through an XmlWriter.
 */
using System.Xml;
using IndustryModel.Event;
using IndustryModel.Tool;

namespace IndustryModel.Setup
{
    public abstract class AbstractXMLDataStorage
    {
        public string id;

        public abstract void LoadFromNode(XmlNode data);

        public abstract void Save(XmlWriter wr);

        
    }
}
