/*
 * Describes one help topic whose localization key defaults to "help_" plus its id; the headline
 * uses the key with "_hl" appended, and Text is empty when no translation exists.
 */
using System;

namespace IndustryModel.Data
{
	[Serializable]
	public class HelpEntry
	{
		private string _id;

		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				// Only derives the key when none is set, so a LangKey assigned before ID is kept.
				if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(LangKey))
				{
					LangKey = "help_" + value;
				}
				_id = value;
			}
		}

		public string LangKey { get; set; }

		public string Category { get; set; }

		public string Text
		{
			get
			{
				if (HasText)
				{
					return Loca.Get(LangKey);
				}
				return "";
			}
		}

		public string Headline => Loca.Get(LangKey + "_hl");

		public bool HasText => Loca.Contains(LangKey);

		public HelpEntry()
		{
			ID = "";
			LangKey = "";
			Category = "";
		}
	}
}
