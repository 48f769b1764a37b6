/*
 * Holds help entries in a serializable dictionary that loads from and saves to XML. Entries are
 * selected by category or by case-insensitive search over the localized headline and text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
	public class HelpSystem
	{
		public SerializableStringDictionary<HelpEntry> repo;

		public HelpSystem()
		{
			repo = new SerializableStringDictionary<HelpEntry>();
		}

		public void LoadFromNode(XmlNode x)
		{
			if (x != null)
			{
				XmlNodeReader r = new XmlNodeReader(x);
				// Moves the reader onto the node before the dictionary reads its contents; a null
				// node leaves the repository unchanged.
				r.Read();
				repo.ReadXml(r);
			}
		}

		public HelpEntry[] GetByParent(string which)
		{
			List<HelpEntry> list = new List<HelpEntry>();
			foreach (HelpEntry value in repo.Values)
			{
				if (value.Category == which)
				{
					list.Add(value);
				}
			}
			return list.ToArray();
		}

		public void Save(XmlWriter wr, string elname)
		{
			wr.WriteStartElement(elname);
			repo.WriteXml(wr);
			wr.WriteEndElement();
		}

		public HelpEntry[] FullTextSearch(string which, IEnumerable<HelpEntry> list)
		{
			List<HelpEntry> list2 = new List<HelpEntry>();
			foreach (HelpEntry item in list)
			{
				// Matches under the current culture, ignoring case; an empty search string matches
				// every entry, because IndexOf returns 0 for it.
				if (item.Headline.IndexOf(which, StringComparison.CurrentCultureIgnoreCase) > -1 || item.Text.IndexOf(which, StringComparison.CurrentCultureIgnoreCase) > -1)
				{
					list2.Add(item);
				}
			}
			return list2.ToArray();
		}

		public HelpEntry[] FullTextSearch(string which)
		{
			return FullTextSearch(which, repo.Values);
		}
	}
}
