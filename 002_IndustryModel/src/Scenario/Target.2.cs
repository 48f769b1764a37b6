/*
 * Scenario targets and score rules, evaluated against a company and the current game time.
 * TimeElapsed is a target that becomes Done once the clock passes its date and records when that
 * happened. The Score subclasses return points from Calculate: either a flat score while a
 * condition holds, or score times the number of step-day periods between two dates, rounded.
 * TargetMetScore and TargetMetBeforePer look up a target by index in the company's list and depend
 * on its Done state and DoneAt time. LoadData and SaveData move settings to and from fixed string
 * and date slots, and each subclass fills the slots its base leaves free.
 */
using System;
using IndustryModel.Setup;
using IndustryModel.Tool;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Report;

namespace IndustryModel.Scenario
{
    /// <summary>
    /// Carries the failed target along with the message.
    /// </summary>
    public class TargetFailedException : Exception {
        public Target which = null;
        public TargetFailedException(Target failedtarget, string message = "") : base(message) {
            which = failedtarget;
        }
    }

    [Serializable]
    public class TargetMetBeforePer : TargetMetScore
    {
        public DateTime value = new DateTime(2014, 1, 1);
        public float step = 30f;

        public TargetMetBeforePer(int scoreval, int targetid, DateTime before, float scorestep) : base(scoreval, targetid) {
            value = before;
            step = scorestep;
        }
        public TargetMetBeforePer() : base() { }

        public override string CapI3 => "Step (in Days) for every Score";
        public override string CapDate => "Date until score is gained";

        /// <summary>
        /// The step goes in i3 because TargetMetScore already stores the target id in i2.
        /// </summary>
        public override void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4) {
            base.LoadData(out i1, out i2, out i3, out dt, out i4);
            i3 = step.ToString();
            dt = value;
        }
        public override void SaveData(string i1, string i2, string i3, DateTime dt, string i4) {
            base.SaveData(i1, i2, i3, dt, i4);
            // A step that cannot be parsed keeps the previous one.
            float newstep;
            if (float.TryParse(i3, out newstep))
                step = newstep;
            value = dt;
        }

        public override string Caption => Loca.Get(string.IsNullOrEmpty(langkey) ? "score_targetmetbefore" : langkey, 
            GlobalTools.nf(score), (id+1).ToString(), value.ToShortDateString(),
            Loca.GetTimespan(step, true, true));

        /// <summary>
        /// Earlier completion earns more. A target done 60 days before value, with a step of 30 and
        /// a score of 5, gives 60/30*5 = 10. A missing target, one not yet done, or one done after
        /// value scores 0.
        /// </summary>
        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            if (c.targets.Count <= id)
                return 0;
            if (c.targets[id].State != TargetState.Done)
                return 0;
            var tdone = c.targets[id].DoneAt;
            if (value < tdone)
                return 0;
            // TimeSpan.Days counts whole days only, so 59.9 days counts as 59.
            return (int)Math.Round((value - tdone).Days / step * score);
        }
    }

    public class TargetMetScore : Score {
        public int id;

        public TargetMetScore(int scoreval, int targetid) : base(scoreval) {
            id = targetid;
        }
        public TargetMetScore() : base() { }

        public override string CapI2 => "ID of the Target to meet";
        public override void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4) {
            base.LoadData(out i1, out i2, out i3, out dt, out i4);
            i2 = id.ToString();
        }
        public override void SaveData(string i1, string i2, string i3, DateTime dt, string i4) {
            base.SaveData(i1, i2, i3, dt, i4);
            // int.TryParse sets id to 0 when the text is not a number, so a bad entry points at
            // the first target.
            int.TryParse(i2, out id);
        }

        /// <summary>
        /// Shows id+1, so the first target appears as number 1.
        /// </summary>
        public override string Caption => Loca.Get(string.IsNullOrEmpty(langkey) ? "score_targetmet" : langkey, 
            GlobalTools.nf(score), (id+1).ToString());

        /// <summary>
        /// An id past the end of the target list scores 0 instead of throwing.
        /// </summary>
        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            if (c.targets.Count <= id)
                return 0;
            if (c.targets[id].State != TargetState.Done)
                return 0;
            return score;
        }
    }

    public class TimeElapsed : Target {
        public DateTime by;

        public TimeElapsed(DateTime timeout, string lk = "", string[] ld = null) : base(lk, ld) {
            by = timeout;
        }
        public TimeElapsed() : base() {
            by = new DateTime(2018, 01, 01);
        }

        /// <summary>
        /// Only the date slot is used; the string inputs are ignored.
        /// </summary>
        public override void SaveData(string in1, string in2, DateTime indate, string inres) { by = indate; }
        public override void LoadData(out string in1, out string in2, out DateTime indate, out string inres) {
            in1 = in2 = inres = "";
            indate = by;
        }

        public override string CapDate => "Elapsed Date";

        public override string GetDetails(Company c, DateTime ctime) {
            if (State == TargetState.Open) {
                var span = (by - ctime).TotalDays;
                // A deadline more than 20 years (7300 days) away produces an empty detail text.
                if (span > 365f * 20f)
                    return "";
                return Loca.Get("targetstate_timeelapsed_detail", Loca.GetTimespan(span,true,true));
            }
            return "";
        }
        public override float GetDetailsValue(Company c, DateTime ctime) {
            if (State == TargetState.Open) {
                // Days left until by; this becomes negative if ctime has passed by while the state
                // is still open.
                return (float)(by - ctime).TotalDays;
            }
            return 0;
        }

        /// <summary>
        /// Done sticks: once it is set, later calls return true without checking the date. The test
        /// is strict, so a ctime equal to by does not yet finish the target.
        /// </summary>
        public override bool CheckDone(Company c, DateTime ctime) {
            if (State == TargetState.Done)
                return true;
            if (ctime > by) {
                State = TargetState.Done;
                DoneAt = ctime;
                GlobalTools.LogInfo("Target TimeElapsed done at " + ctime.ToShortDateString() + ", past " + by.ToShortDateString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only by, langkey and langdata are passed to the new object; State and DoneAt are not
        /// copied here.
        /// </summary>
        public override object Clone() {
            return new TimeElapsed(by, langkey, langdata);
        }

        public override string ToString() {
            return "[TimeElapsed " + by.ToShortDateString() + "]: LK = " + langkey;
        }

    }

    public class TimeElapsedPer : Score {
        public System.DateTime value = new DateTime(2014, 1, 1);
        public float step = 30f;

        public TimeElapsedPer(int scoreval, DateTime after, float scorestep) : base(scoreval) {
            value = after;
            step = scorestep;
        }
        public TimeElapsedPer() : base() { }

        public override string CapI2 => "Step (in Days) for every Score";
        public override string CapDate => "Date from which score is gained";

        /// <summary>
        /// This class keeps step in i2, whereas TargetMetBeforePer uses i3.
        /// </summary>
        public override void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4) {
            base.LoadData(out i1, out i2, out i3, out dt, out i4);
            i2 = step.ToString();
            dt = value;
        }
        public override void SaveData(string i1, string i2, string i3, DateTime dt, string i4) {
            base.SaveData(i1, i2, i3, dt, i4);
            // A step that cannot be parsed keeps the previous one.
            float newstep;
            if (float.TryParse(i2, out newstep))
                step = newstep;
            value = dt;
        }

        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            // Nothing is earned before the start date.
            if (ctime < value)
                return 0;
            // Example: 75 days past value, step 30, score 4 gives 75/30*4 = 10.
            return (int)Math.Round((ctime - value).Days / step * score);
        }

        public override string Caption => Loca.Get(string.IsNullOrEmpty(langkey) ? "score_timeelapsedper" : langkey, 
            GlobalTools.nf(score), value.ToShortDateString(), 
            Loca.GetTimespan(step, true, true));

        public override string ToString() {
            return string.Format("[TimeElapsedPer {0} {1}/{2}]", value.ToShortDateString(), score, step);
        }
    }

    public class TimeElapsedScore : Score {
        public System.DateTime value = new DateTime(2014, 1, 1);

        public TimeElapsedScore(int scoreval, DateTime after) : base(scoreval) {
            value = after;
        }
        public TimeElapsedScore() : base() { }

        public override string CapDate => "Time for Score";
        public override void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4) {
            base.LoadData(out i1, out i2, out i3, out dt, out i4);
            dt = value;
        }
        public override void SaveData(string i1, string i2, string i3, DateTime dt, string i4) {
            base.SaveData(i1, i2, i3, dt, i4);
            value = dt;
        }

        public override string Caption => Loca.Get(string.IsNullOrEmpty(langkey) ? "score_timeelapsed" : langkey, 
            GlobalTools.nf(score), value.ToShortDateString());

        /// <summary>
        /// A flat score from value onward, including the moment ctime equals value.
        /// </summary>
        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            if (ctime >= value)
                return score;
            return 0;
        }
    }

    public class TimeNotElapsedPer : TimeElapsedPer
    {
        public TimeNotElapsedPer(int scoreval, DateTime before, float scorestep) : base(scoreval, before, scorestep) { }
        public override string CapDate => "Date until which score is gained";
        public TimeNotElapsedPer() : base() { }

        /// <summary>
        /// Counts whole days left until value. With 45 days left, a step of 15 and a score of 2, it
        /// gives 45/15*2 = 6, and the result shrinks as time passes.
        /// </summary>
        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            if (ctime > value)
                return 0;
            // A lost game earns nothing from this rule, however much time remained.
            if (sctype == ScoreCalcType.gameoverlost)
                return 0;
            return (int)Math.Round((value - ctime).Days / step * score);
        }

        public override string Caption => Loca.Get(string.IsNullOrEmpty(langkey) ? "score_timenotelapsedper" : langkey, 
            GlobalTools.nf(score), value.ToShortDateString(), 
            Loca.GetTimespan(step, true, true));

        public override string ToString() {
            return string.Format("[TimeNotElapsedPer {0} {1}/{2}]", value.ToShortDateString(), score, step);
        }
    }
}
