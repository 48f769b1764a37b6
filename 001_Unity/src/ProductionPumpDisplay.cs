using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Production display that also fills a fixed row of pump slots from the company's pump units.
/// </summary>
public class ProductionPumpDisplay : ProductionDisplay
{
	public SinglePumpDisplay[] pumps;

	private Company cc;

	void Start()
	{
		// Slots are numbered by array position once at start.
		for (int i = 0; i < pumps.Length; i++)
		{
			pumps[i].pumpNumber = i;
		}
	}

	public void SetCompany(Company ccomp)
	{
		cc = ccomp;
	}

	#region API
	public override void UpdateDisplay()
	{
		base.UpdateDisplay();
		if (cc == null)
			return;
		int pumpsused = 0;

		// Set the pumps used
		foreach (var u in cc.units)
		{
			// A unit counts as a pump when its first production value is collection; every unit
			// needs at least one.
			if (u.ProductionValues[0].type == IndustryModel.Tool.Resource.collection)
			{
				// Assign the pump
				pumps[pumpsused++].cpump = u;
			}
			// Stops once every slot is taken; further pumps are not shown.
			if (pumpsused >= pumps.Length)
				break;
		}

		// Enable the available ones
		int maxpumps = cc.site.MaxPumps;
		// Free slots are offered only up to the site's pump limit.
		for (int i = pumpsused; i < pumps.Length; i++)
		{
			pumps[i].pumpAvailable = i < maxpumps;
		}

		// Let the pumps update their display
		foreach (var sp in pumps)
		{
			sp.SetLoad(load / cap);
		}
	}
	#endregion
}
