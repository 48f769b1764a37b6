/*
 * Stores a manager's first and last name plus a female flag; new instances default to "Noname
 * Manager", male.
 */
using System;

namespace IndustryModel.Data
{
	[Serializable]
	public class Manager
	{
		public string firstname;
		public string lastname;
		public bool isFemale;

		public Manager()
		{
			firstname = "Noname";
			lastname = "Manager";
			isFemale = false;
		}
	}
}
