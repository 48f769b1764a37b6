/*
 * A string-to-double dictionary with its own XML form: each entry is an item element carrying a
 * key attribute and the serialized double. Reading also accepts values that were written as float.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace IndustryModel.Tool {
    [XmlRoot("dictionary")]
    public class SerializableStringDoubleDic
        : Dictionary<string, double>, IXmlSerializable {
        public SerializableStringDoubleDic() : base() { }
        public SerializableStringDoubleDic(SerializableStringDoubleDic initializer)
            : base(initializer) { }

        public XmlSchema GetSchema() {
            return null;
        }

        public void ReadXml(XmlReader reader) {
            var valueSerializer = new XmlSerializer(typeof(double));
            var floatSerializer = new XmlSerializer(typeof(float));
            // An empty wrapper element has no end tag, so the read ends here.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
                return;

            while (reader.NodeType != XmlNodeType.EndElement) {
                string key = reader.GetAttribute("key");
                reader.ReadStartElement("item");
                double val;
                try {
                    val = (double)valueSerializer.Deserialize(reader);
                }
                catch (Exception) {
                    // Retries the value as a float and widens it to double; if that also fails,
                    // the exception leaves ReadXml.
                    val = (float)floatSerializer.Deserialize(reader);
                }
                reader.ReadEndElement();


                // A repeated key throws from Dictionary.Add.
                this.Add(key, val);

            }

            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the caller supplies the enclosing element, which ReadXml consumes
        /// with its final ReadEndElement.
        /// </summary>
        public void WriteXml(XmlWriter writer) {
            var valueSerializer = new XmlSerializer(typeof(double));

            foreach (string key in this.Keys) {
                writer.WriteStartElement("item");
                writer.WriteAttributeString("key", key);
                double value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();
            }
        }
    }
}
