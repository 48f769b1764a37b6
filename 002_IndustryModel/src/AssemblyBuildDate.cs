using System;

namespace IndustryModel {
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyBuildDate : Attribute {
		long storeddate;

		//Konstruktor wird von T4 Template aufgerufen
		public AssemblyBuildDate(string txt) {
			// This records DateTime.Now at the moment this attribute instance is constructed.
			storeddate = DateTime.Now.Ticks;
		}

		public DateTime date {
			get {
				return new DateTime (storeddate);
			}
		}

	}
}
