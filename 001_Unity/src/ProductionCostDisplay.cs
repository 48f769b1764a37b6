/*
 * Adds a cost label to ProductionDisplay; setting Cost redraws through the base UpdateDisplay when
 * autoUpdate is on, then writes the formatted cost.
 */
using UnityEngine;
using IndustryModel.Tool;

public class ProductionCostDisplay : ProductionDisplay
{
	public UILabel lblCost;

	#region API

	protected float cost;

	public float Cost
	{
		get { return cost; }
		set { SetCost(value); }
	}

	private void SetCost(float val)
	{
		cost = val;
		if (autoUpdate)
		{
			UpdateDisplay();
		}
	}

	public override void UpdateDisplay()
	{
		base.UpdateDisplay();

		// Set the label
		lblCost.text = GlobalTools.nf(cost);
	}
	#endregion
}
