using System;

namespace IndustryModel {
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyBuildDate : Attribute {
		long storeddate;

		//Konstruktor wird von T4 Template aufgerufen
		public AssemblyBuildDate(string txt) {
			// The template passes the build time as ticks.
			storeddate = long.Parse(txt);
		}

		public DateTime date {
			get {
				return new DateTime (storeddate);
			}
		}

	}
}
