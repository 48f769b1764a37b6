/*
 * A unit's timed state: a name, an action, an operational flag and a timeout, with a display
 * caption that falls back to the action.
 */
using System;

namespace IndustryModel.Unit
{
   [Serializable]
    public class UnitState
    {
        public string caption = "";

        public DateTime Timeout { get; set; }
        public string Action { get; set; }
        public string Name { get; set; }
        public bool Operational { get; set; }

        public string Caption {
            get {
                if (caption != "") {
                    return caption;
                }
                else {
                    return Action;
                }
            }
        }

        public float OriginalTimespan { get; set; }

        public UnitState()
        {
            // Tick 0 is the earliest DateTime, so CheckTimeout on a default state is true for any
            // later time.
            Timeout = new DateTime(0);
            Action = "noneset";
            Operational = true;
            Name = "nonameevent";
        }

        public UnitState(string name, DateTime to, string act, bool op = false, string cap = "")
        {
            this.Timeout = to;
            this.Name = name;
            this.Action = act;
            this.Operational = op;
            caption = cap;
        }
        /// <summary>
        /// True only when currentTime is strictly later than Timeout; at exactly Timeout the state
        /// has not timed out.
        /// </summary>
        public bool CheckTimeout(DateTime currentTime)
        {
            return (Timeout < currentTime);
        }
    }
}
