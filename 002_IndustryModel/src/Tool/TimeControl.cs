/*
 * A game clock: AdvanceTime turns a real delta into game seconds through Factor, fires
 * OnUpdateTime with the scaled amount, and fires OnDayChange when the day changes.
 */
using System;
using System.Xml.Serialization;

namespace IndustryModel.Tool
{
    [Serializable]
    public class TimeControl
    {
        private DateTime currentTime;

        public DateTime CurrentTime
        {
            get
            {
                return currentTime;
            }
            set
            {
                currentTime = value;
            }
        }

        /// <summary>
        /// Paused is not written to XML, so a loaded clock starts unpaused.
        /// </summary>
        [XmlIgnore]
        public bool Paused { get; set; }

        public float Factor { get; set; }

        public delegate void DeltaCall(float delta);

        public delegate void SimpleEvent();

        public event DeltaCall OnUpdateTime;

        public event SimpleEvent OnDayChange;


        public TimeControl()
        {
            currentTime = new DateTime(2014, 1, 1);
            Paused = false;
            // Sets 12 game hours per unit of delta, so a delta of 1 adds 43200 seconds.
            Factor = 12f * 3600;
        }

        public void AdvanceTime(float delta)
        {
            if (Paused)
            {
                return;
            }
            var ct = currentTime;
            currentTime = currentTime.AddSeconds(delta * Factor);
            // A zero or negative delta raises no update event, though the time is still
            // reassigned.
            if (OnUpdateTime != null && delta > 0)
            {
                OnUpdateTime(delta * Factor);
            }
            // Compares the day of the month only.
            if (currentTime.Day != ct.Day)
            {
                if (OnDayChange != null)
                {
                    OnDayChange();
                }
            }
        }
    }
}
