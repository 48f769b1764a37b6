/*
 * A serializable achievement record holding an id, an image and a localization key, each starting
 * as an empty string.
 */
using System;
using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
	[Serializable]
	public class Achievement
	{
		public string ID;
		public string Image;
		public string LangKey;

		public Achievement()
		{
			ID = "";
			Image = "";
			LangKey = "";
		}
	}
}
