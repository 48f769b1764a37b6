using System;
using System.Linq;
using System.Xml.Serialization;

namespace IndustryModel.Data
{
	[Serializable]
	[XmlInclude(typeof(Contract))]
	[XmlInclude(typeof(Event.GameEvent))]
	public class Message
	{
		public enum Area { machine, building, news, newsfun, manager, contract, report, pr, general, bank, safety, blackmarket, storage, gevent, achievement };
		public int priority;				//Clientside may use this to hilight relevant messages
		public Area area;					//Clientside may use this to determine log screen
		public string langkey;				//Loca key, eg "contract_failed"
		public object[] data;				//Data replacements, eg {cargotype}, Integer & Float
		public string detail;				//alternative Longdesc loca key
		public object[] detaildata;			//alternative longdesc loca data
		public DateTime date;				//Date of message
		public bool doexpire;				//must expire?
		public DateTime expire;				//Date of expire
		public int uniqueid;				//Unique Id
		public int senderid;				//ID of Sender
		public bool nohistory;				//Removed from log list after display
		public bool read;					//Read already

		/// <summary>
		/// Empty Constructor
		/// </summary>
		public Message()
		{
			langkey = "unset";
			priority = 0;
			nohistory = false;
			read = false;
			doexpire = true;
		}

		/// <summary>
		/// Main Constructor
		/// </summary>
		/// <param name="ctime">Current time</param>
		/// <param name="prio">Priority of occurence (0 = random event, 1 = report, 2 = contracted/expiring)</param>
		/// <param name="msg">Message loca key</param>
		/// <param name="a">Areaid which might cause display of the message in corresponding frontend</param>
		/// <param name="expireDelay">default 180 days, -1 = does not expire</param>
		public Message(DateTime ctime, int prio, string msg, Area a, double expireDelay = 180.0)
		{
			date = ctime;
			priority = prio;
			langkey = msg;
			area = a;
			read = false;
			// A delay of zero or less means the message never expires, and expire is left at its
			// default.
			doexpire = (expireDelay > 0);
			if (doexpire) expire = ctime.AddDays(expireDelay);
			// Black-market and news messages are always dropped from history after they are shown.
			nohistory = (a == Area.blackmarket || a == Area.news || a == Area.newsfun);
		}

		/// <summary>
		/// String array conversion of data
		/// </summary>
		public string[] stringdata
		{
			get
			{
				// Null data gives an empty array, and null entries show as the text "null".
				if (data == null || data.Length == 0) return new string[] { };
				string[] ret = new string[data.Length];
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i] != null)
						ret[i] = data[i].ToString();
					else
						ret[i] = "null";
				}
				return ret;
			}
		}

		/// <summary>
		/// Returns typecode, langkey (hadnled text for now) and following data
		/// </summary>
		/// <returns>message text</returns>
		public override string ToString()
		{
			if (data == null || data.Length == 0) return string.Format("[Msg Area {0}({1}): '{2}']", area, priority, langkey);
			else return string.Format("[Msg Area {0}({1}): '{2}' ({3})]", area, priority, langkey, string.Join(", ", stringdata));
		}
	}
}
