using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Display other costs.
/// </summary>
public class OtherOverview : CompanyWindow {
	/// <summary>
	/// People display.
	/// </summary>
	public ProductionCostDisplay pdcPeople;
	/// <summary>
	/// Maintenance display.
	/// </summary>
	public ProductionCostDisplay pdcMaint;
	/// <summary>
	/// Safety display.
	/// </summary>
	public ProductionCostDisplay pdcSafety;
	/// <summary>
	/// PR display.
	/// </summary>
    public ProductionCostDisplay pdcPR;

	/// <summary>
	/// Set values for a resource in a cost display.
	/// </summary>
	/// <param name="r">The resource to set up the cost display for.</param>
	/// <param name="pdc">The cost display.</param>
	/// <param name="cost">Given cost for people, if different from default.</param>
	void SetDisplay(Resource r, ProductionCostDisplay pdc, float cost = 0) {
		float load;
		// Maintenance load comes from GetMaintSum; all other resources use GetSum, both negated
		// into a positive load.
		if (r == Resource.maint)
			load = -cc.GetMaintSum(r, true, true, false);
		else
			load = -cc.GetSum(r, false, true, true, true);
		pdc.Resource = r;
		pdc.Capacity = cc.GetSum(r, true, false, false, true);
		pdc.Load = load;
		// The bar scale covers whichever is larger, so an overload still fits the display.
		pdc.MaxCapacity = Mathf.Max(pdc.Capacity, pdc.Load);
		// A cost of zero means use the generic resource cost; a real cost of zero therefore also
		// falls back to it.
		if (cost == 0)
			cost = cc.GetCostForGenericResource(r, true);
		pdc.Cost = cost;
	}

	/// <summary>
	/// Update data display.
	/// </summary>
	protected override void UpdateData()
	{
		base.UpdateData();
		
		if (pdcPeople != null)
			SetDisplay(Resource.people, pdcPeople, cc.PeopleCost);
		SetDisplay(Resource.maint, pdcMaint);
		SetDisplay(Resource.safety, pdcSafety);
		if (pdcPR != null) {
			SetDisplay(Resource.opinion, pdcPR);
			// PR load is the sum of the three opinion requirements, replacing the load set by
			// SetDisplay, so the maximum is recomputed.
			pdcPR.Load = cc.OpinionGovReq + cc.OpinionMarketReq + cc.OpinionPublicReq; 
			pdcPR.MaxCapacity = Mathf.Max(pdcPR.Capacity, pdcPR.Load);
		}
		
		if (pdcPeople != null)
			pdcPeople.UpdateDisplay();
		pdcMaint.UpdateDisplay();
		pdcSafety.UpdateDisplay();
		if (pdcPR != null)
			pdcPR.UpdateDisplay();
	}
	
	/// <summary>
	/// Update and show.
	/// </summary>
	public override void Show()
	{
		base.Show();
		UpdateData();
	}
}
