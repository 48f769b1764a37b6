using System;
using System.Collections.Generic;
using System.Linq;
using IndustryModel.Unit;
using IndustryModel.Event;
using IndustryModel.Data;
using System.Xml.Serialization;
using IndustryModel.Setup;

namespace IndustryModel.Tool
{
	[Serializable]
	public class EventControl
	{
		/// <summary>
		/// This is a list of unique events that have been played.
		/// </summary>
		public List<string> uniqueEventsDone;
		/// <summary>
		/// Dictionary of possible event bases
		/// </summary>
		Dictionary<string, BaseEvent> eventlist;
		/// <summary>
		/// Last checked time
		/// </summary>
		public DateTime lastCheck;

		/// <summary>
		/// Set in OnLoaded; CreateEvent needs it before the first event is made.
		/// </summary>
		[NonSerialized]
		Game game;

		MessageQueue globalmq;

		/// <summary>
		/// Defines the chance that, on a fresh game time unit, an event will occur
		/// </summary>
		public float eventChance = 0.01f;

		/// <summary>
		/// Game Time (in days) on which a new event may be triggered.
		/// </summary>
		public float eventInterval = 1f;

		public delegate void NotifyEvent (GameEvent ge);

		public event NotifyEvent OnNewEvent;

		/// <summary>
		/// Last constructed instance; a new EventControl replaces it.
		/// </summary>
		public static EventControl inst;

		public EventControl ()
		{
			uniqueEventsDone = new List<string> ();
		    inst = this;
		}

		public void OnLoaded (Game g)
		{
			 eventlist = BaseGameData.inst.eventlist;
			game = g;
			globalmq = g.globalmsg;
		}

		/// <summary>
		/// lastCheck moves forward even when the roll fails, so at most one roll happens per
		/// eventInterval days however large the time step.
		/// </summary>
		public void Update (DateTime ctime)
		{
			var ts = (ctime - lastCheck).TotalDays;
			if (ts >= eventInterval) {
				lastCheck = ctime;

				if (GlobalTools.RollChance (eventChance)) {
					CreateRandomEvent (ctime);
				}
			}
		}

		/// <summary>
		/// Unique events already done are left out. A network client only picks field-area events;
		/// the server and single-player games pick any random event.
		/// </summary>
		public void CreateRandomEvent (DateTime ctime)
		{
			//Get all possible random events
			var he = eventlist.Keys.ToArray ();
			var ppevents = new List<string> ();
			for (int i = 0; i < he.Length; i++) {
				//don't add disallowed
				if (eventlist [he [i]].unique && uniqueEventsDone.Contains (he [i]))
					continue;
				if (eventlist [he [i]].random) {
					if (NetworkTools.IsNetworkGame) {
						if (NetworkTools.IsServer) {
							ppevents.Add (he [i]);
						} else {
							if (eventlist [he [i]].affectedArea == BaseEvent.AreaType.field) {
								ppevents.Add (he [i]);
							}
						}
					} else {
						ppevents.Add (he [i]);
					}
				}
			}

			//if there are none, bail out.
			if (ppevents.Count == 0)
				return;

			// Uniform pick among the candidates.
			var ce = ppevents [GlobalTools.RandGen.Next (ppevents.Count)];
			GlobalTools.LogInfo ("[" + ctime + "] CreateRandomEvent: Creating Random Event " + ce + " out of possible Events " + string.Join (",", ppevents.ToArray ()));
			CreateEvent (ctime, ce);
		}



		public void CreateEvent (DateTime ctime, string chosenEvent)
		{
			if (!eventlist.ContainsKey (chosenEvent)) {
				GlobalTools.LogInfo ("Failed to create event " + chosenEvent + ", not in eventlist (" + eventlist.Count + ")");
				return;
			}
			var ge = new GameEvent ();
			if (!ge.CreateFromBaseevent (eventlist [chosenEvent],
			                             ctime,
			                             game.companies,
			                             game.effect
			                             )) {
				//Event did not meet criteria
				return;
			}
			// Recorded by id, the eventlist key that the filter in CreateRandomEvent checks.
			if (ge.be.unique) {
				uniqueEventsDone.Add(ge.be.id);
			}
			// Non-field events go to the OnNewEvent subscriber when there is one; field events,
			// and all events without a subscriber, are posted straight to the global message
			// queue.
			if (OnNewEvent != null && ge.be.affectedArea != BaseEvent.AreaType.field) {
				OnNewEvent (ge);
			}
			else {
				AddNewEvent(ctime, ge);
			}
		}

		public void AddNewEvent(DateTime ctime, GameEvent ge) {
			// Event message with the GameEvent carried in data; 180d is passed through to Message.
			var m = new Message (ctime, 4, "event", Message.Area.gevent, 180d);
			m.data = new object[] { ge };
			globalmq.AddMessage (ctime, m, true);
		
		}
	    

	}
}
