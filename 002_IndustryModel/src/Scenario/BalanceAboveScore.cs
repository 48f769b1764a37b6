/*
 * Gives a fixed score once a company's account balance reaches a threshold; the amount above it
 * does not change the score. The editor load and save hooks show the threshold as the second text
 * field.
 */
using System;
using IndustryModel.Tool;
using IndustryModel.Data;
using IndustryModel.Setup;

namespace IndustryModel.Scenario
{
    [Serializable()]
    public class BalanceAboveScore : Score
    {
        /// <summary>
        /// The parameterless constructor leaves this at 0, so any balance of 0 or more scores.
        /// </summary>
        public float value;

        public BalanceAboveScore (int scoreval, float scoreabove) : base (scoreval)
        {
            value = scoreabove;
        }

        public BalanceAboveScore() : base()
        {

        }

        public override string CapI2 { get { return "Balance for Score"; } }

        public override void LoadData(out string i1, out string i2, out string i3, out DateTime dt, out string i4)
        {
            base.LoadData(out i1, out i2, out i3, out dt, out i4);
            i2 = GlobalTools.nf(value, "N0");
        }
        public override void SaveData(string i1, string i2, string i3, DateTime dt, string i4)
        {
            base.SaveData(i1, i2, i3, dt, i4);
            // TryParse writes 0 when it fails, so bad input resets the threshold to 0.
            float.TryParse(i2, out value);
        }

        public override int Calculate(Company c, DateTime ctime, ScoreCalcType sctype)
        {
            // A balance exactly equal to value counts as reached: a difference of 0 is not below
            // 0, so the full score is returned.
            if (c.AccountBalance - value < 0) return 0;
            return score;
        }

        public override string Caption
        {
            get { 
                return Loca.Get (string.IsNullOrEmpty(langkey) ? "score_balanceabove" : langkey, score.ToString(), GlobalTools.nf(value, "N0"));
            }
        }

        public override string ToString()
        {
            return string.Format("[BalanceAbove {0:N0} {1}]", value, score);
        }
	}
}
