/*
 * Shared enums naming unit kinds, resources, report groups and player kinds used across the model.
 */
using IndustryModel.Scenario;

namespace IndustryModel.Tool
{
    public enum UnitType
    {
        machine,
        building,
        vehicle
    }

    public enum Resource
    {
        credits, people, maint, safety, detonation,
        collection, transport, refinery, storage, logistics, opinion,
        opinionPub, opinionGov, opinionMarket,
        /// <summary>
        /// none is an ordinary member, not the default; default(Resource) is credits, the first
        /// member with value 0.
        /// </summary>
        constructionTime, buyCost, none,
        /// <summary>
        /// Enum names are case-sensitive, so Building and Machine are separate values from building
        /// and machine in UnitType.
        /// </summary>
        Building, Machine, Vehicle, MACHINE, WORKER, TRUCK, GOLD, COPPER, COMPUTER, ENERGY
    }

    public enum ReportGroup
    {
        contractincome, marketincome, specialincome,
        contractpenalty, wastecost, specialcost,
        people, maint, safety, detonation,
        collection, transport, refinery, storage, logistics,
        opinion, machinebuy, buildingbuy, overallPeople, overallIncome, overallExpenseSpecial,
        overallExpenseProduction, overallExpenseAdministration, overallExpense, overallResult, commodityProduction, overallUsual
    }

    public enum PlayerType
    {
        user, ai, network
    }

}
