/*
 * Scores a company by how far its account balance exceeds a threshold, giving one multiple of the
 * base score per step above it. LoadData and SaveData add the threshold and step to the editor's
 * text fields on top of the base class's fields. Caption and ToString show the same values for
 * display and logging.
 */
using System;
using IndustryModel.Tool;
using IndustryModel.Data;
using IndustryModel.Setup;

namespace IndustryModel.Scenario
{
    [Serializable()]
    public class BalanceAbovePer : Score
    {
        /// <summary>
        /// Balance that must be exceeded before any score is given; the parameterless constructor
        /// sets it to 100000.
        /// </summary>
        public float value;
        /// <summary>
        /// Balance amount that earns one multiple of score; Calculate divides by it.
        /// </summary>
        public float step;
        public override string CapI2 { get { return "Balance to surpass for scoring"; } }
        public override string CapI3 { get { return "Stepping for Score (Gain Score for every Step above Balance)"; } }

        public BalanceAbovePer (int scoreval, float scoreabove, float scorestep) : base (scoreval)
        {
            value = scoreabove;
            step = scorestep;
        }

        public BalanceAbovePer() : base()
        {
            value = 100000;
            step = 1000;
        }

        public override void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4)
        {
            base.LoadData(out i1, out i2, out i3, out dt, out i4);
            i2 = GlobalTools.nf(value, "N0");
            i3 = step.ToString();
        }
        public override void SaveData(string i1, string i2, string i3, DateTime dt, string i4)
        {
            base.SaveData(i1, i2, i3, dt, i4);
            // TryParse writes 0 when it fails, so an unreadable threshold becomes 0.
            float.TryParse(i2, out value);
            // A step that cannot be parsed keeps the previous one, so Calculate never divides by
            // a step of 0 from a blank entry.
            float newstep;
            if (float.TryParse(i3, out newstep))
                step = newstep;
        }

        /// <summary>
        /// Example: balance 103500, value 100000, step 1000 and score 2 give 3500 / 1000 * 2 = 7. A
        /// balance at or below the threshold gives 0. Math.Round rounds halves to even by default,
        /// so 2.5 becomes 2.
        /// </summary>
        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            // ! return the actual score, not the diff score
            float reali = (float)(c.AccountBalance - value);
            if (reali < 0) return 0;
            return (int) Math.Round(reali / step * score);
        }

        public override string Caption
        {
            get
            { 
                // A set langkey replaces the default key. The arguments are the score, then the
                // threshold and step with no decimals.
                return Loca.Get(string.IsNullOrEmpty(langkey) ? "score_balanceaboveper" : langkey, score.ToString(), GlobalTools.nf(value, "N0"), GlobalTools.nf(step, "N0"));
            }
        }

        public override string ToString()
        {
            return string.Format("[BalanceAbovePer {0:N0} {1}/{2:N0}]", value, score, step);
        }
	}
}
