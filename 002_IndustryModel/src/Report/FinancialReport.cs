/*
 * Collects money amounts for one reporting date under keys taken from ReportGroup or Resource
 * names, and sums chosen sets of those keys. AddSum creates or increases an entry.
 * GetSummaryReportGroup expands an overall group into the detail groups it covers, and GetGroupSum
 * adds up whichever of those keys exist.
 */
using System;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Tool;

namespace IndustryModel.Report
{
    [Serializable]
    public class FinancialReport
    {
        public DateTime date;
        /// <summary>
        /// Keys are enum value names, so a Resource and a ReportGroup with the same name would
        /// share one entry.
        /// </summary>
        public SerializableStringDoubleDic sum;
        public int commoditySold = 0;

        public FinancialReport(DateTime reportDate)
        {
            date = reportDate;
            commoditySold = 0;
            sum = new SerializableStringDoubleDic();
        }

        /// <summary>
        /// Date stays at DateTime's default, but the dictionary is still created so AddSum works
        /// after either constructor.
        /// </summary>
        public FinancialReport() {
            sum = new SerializableStringDoubleDic();
        }

        public void AddSum(Resource r, double val) { AddSum(r.ToString(), val); }
        public void AddSum(ReportGroup r, double val) { AddSum(r.ToString(), val); }
        /// <summary>
        /// The first amount for a key creates the entry and later amounts add to it: 100 followed
        /// by -30 leaves 70.
        /// </summary>
        void AddSum(string s, double val)
        {
            if (!sum.ContainsKey(s)) sum.Add(s, val);
            else sum[s] += val;
        }

        /// <summary>
        /// Groups without an entry are skipped, so they count as zero; the double total is narrowed
        /// to float only at the end.
        /// </summary>
        public float GetGroupSum(ReportGroup[] rlist) {
            var dsum = 0d;
            foreach (ReportGroup r in rlist)
                if (sum.ContainsKey(r.ToString()) ) dsum += sum[r.ToString()];
            return (float)dsum;
        }

        /// <summary>
        /// Overall groups expand to their detail groups, and any other value becomes a one-element
        /// array of itself, so the result can always go straight into GetGroupSum.
        /// </summary>
        public static ReportGroup[] GetSummaryReportGroup(ReportGroup which) {
            if (which == ReportGroup.overallIncome) return INCOME;
            if (which == ReportGroup.overallExpenseAdministration) return EXPENSEADMIN;
            if (which == ReportGroup.overallExpenseProduction) return EXPENSEPROD;
            if (which == ReportGroup.overallExpenseSpecial) return EXPENSESPEC;
            if (which == ReportGroup.overallExpense) return EXPENSETOTAL;
            if (which == ReportGroup.overallUsual) return EXPENSEUSUAL;

            return new ReportGroup[] { which };
        }

        /// <summary>
        /// Unlike INCOME, this array also includes the overallIncome key itself.
        /// </summary>
        public static ReportGroup[] ALLINCOME = new ReportGroup[] { ReportGroup.marketincome, ReportGroup.contractincome, ReportGroup.specialincome, ReportGroup.overallIncome };
        public static ReportGroup[] INCOME = new ReportGroup[] { ReportGroup.marketincome, ReportGroup.contractincome, ReportGroup.specialincome };
        public static ReportGroup[] EXPENSESPEC = new ReportGroup[] { ReportGroup.contractpenalty, ReportGroup.wastecost, ReportGroup.specialcost, ReportGroup.machinebuy, ReportGroup.buildingbuy };
        public static ReportGroup[] EXPENSEPROD = new ReportGroup[] { ReportGroup.detonation, ReportGroup.collection, ReportGroup.transport, ReportGroup.refinery, ReportGroup.storage, ReportGroup.logistics };
        public static ReportGroup[] EXPENSEADMIN = new ReportGroup[] { ReportGroup.people, ReportGroup.maint, ReportGroup.safety, ReportGroup.opinion };
        /// <summary>
        /// The groups of EXPENSESPEC, EXPENSEPROD and EXPENSEADMIN, in that order.
        /// </summary>
        public static ReportGroup[] EXPENSETOTAL = new ReportGroup[] {
                                    ReportGroup.contractpenalty,ReportGroup.wastecost,ReportGroup.specialcost,ReportGroup.machinebuy, ReportGroup.buildingbuy,
                                    ReportGroup.detonation,ReportGroup.collection,ReportGroup.transport,ReportGroup.refinery,ReportGroup.storage,ReportGroup.logistics,
                                    ReportGroup.people,ReportGroup.maint,ReportGroup.safety,ReportGroup.opinion };
        /// <summary>
        /// EXPENSETOTAL without contractpenalty, specialcost, machinebuy and buildingbuy.
        /// </summary>
        public static ReportGroup[] EXPENSEUSUAL = new ReportGroup[] {
                                    ReportGroup.wastecost, ReportGroup.detonation,ReportGroup.collection,ReportGroup.transport,ReportGroup.refinery,ReportGroup.storage,ReportGroup.logistics,
                                    ReportGroup.people,ReportGroup.maint,ReportGroup.safety,ReportGroup.opinion };
        /// <summary>
        /// EXPENSETOTAL plus the four overall expense keys.
        /// </summary>
        public static ReportGroup[] ALLEXPENSE = new ReportGroup[] {
                                    ReportGroup.contractpenalty,ReportGroup.wastecost,ReportGroup.specialcost,ReportGroup.machinebuy, ReportGroup.buildingbuy,
                                    ReportGroup.detonation,ReportGroup.collection,ReportGroup.transport,ReportGroup.refinery,ReportGroup.storage,ReportGroup.logistics,
                                    ReportGroup.people,ReportGroup.maint,ReportGroup.safety,ReportGroup.opinion,
                                    ReportGroup.overallExpense,ReportGroup.overallExpenseAdministration,ReportGroup.overallExpenseProduction,ReportGroup.overallExpenseSpecial };
    }
}
