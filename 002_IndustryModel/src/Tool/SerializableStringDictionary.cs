/*
 * A string-keyed dictionary that XmlSerializer can read and write; each entry is stored as an item
 * element with a key attribute, wrapping the XmlSerializer form of its value.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace IndustryModel.Tool {
	[XmlRoot("dictionary")]
	public class SerializableStringDictionary<TValue>
	: Dictionary<string, TValue>, IXmlSerializable
	{

		public delegate TValue FallbackConversion (XmlReader reader);

		public FallbackConversion fallback;

		public SerializableStringDictionary() : base(){}
		public SerializableStringDictionary(SerializableStringDictionary<TValue> initializer)
		: base(initializer) { }

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// A value that fails to deserialize is passed to fallback, such as
		/// GlobalTools.FallbackFloatReader for double; it becomes default(TValue) if fallback is
		/// unset or also throws.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			var valueSerializer = new XmlSerializer(typeof(TValue));
			// An empty wrapper element has no items and no end tag, so reading stops after
			// stepping past it.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();
			if (wasEmpty)
				return;

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				string key = reader.GetAttribute("key");

				reader.ReadStartElement("item");

                TValue value;
                try {
                    value = (TValue)valueSerializer.Deserialize(reader);
                } catch (Exception) {
                    if (fallback != null) {
                        try {
                            value = fallback(reader);
                        } catch {
                            value = default(TValue);
                        }
                    } else {
                        value = default(TValue);
                    }
                }

				reader.ReadEndElement();

				
					// Dictionary.Add throws on a repeated key, so a duplicate item aborts the
					// read.
					this.Add(key, value);
				
			}
            
			reader.ReadEndElement();
           
		}

		public void WriteXml(XmlWriter writer)
		{
			var valueSerializer = new XmlSerializer(typeof(TValue));

			foreach (string key in this.Keys)
			{
				writer.WriteStartElement("item");
				writer.WriteAttributeString("key", key);
				TValue value = this[key];
				valueSerializer.Serialize(writer, value);
				writer.WriteEndElement();
			}
		}

	}

}
