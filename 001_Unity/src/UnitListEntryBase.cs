/*
 * Base for unit list rows: holds the unit and company, caches sortable values such as cost,
 * capacity and delay, and keeps the volatile display in step with the unit's data updates.
 */
using UnityEngine;

public class UnitListEntryBase : MonoBehaviour {
	public delegate void UnitClickEvent(IndustryModel.Unit.SingleUnit su);
	protected IndustryModel.Unit.SingleUnit su;
	protected IndustryModel.Data.Company cc;
	
	public string Caption { get { 
			if (su != null) return su.Caption;
			else return string.Empty;
		}
	}
	public float Capacity { get; protected set; }
	public float Cost { get; protected set; }
	public float State { get; protected set; }
	public float Delay { get; protected set; }
	public float Upkeep { get; protected set; }
	public IndustryModel.Tool.Resource MainRes { get; protected set; }
	
	protected virtual void ShowBaseData() {}
	protected virtual void ShowVolatileData() {
		State = su.state;
	}
	
	public virtual void SetUnit(IndustryModel.Unit.SingleUnit which, IndustryModel.Data.Company comp) {
		// Detaches from the previous unit first, so a row listens to one unit only and never
		// twice.
		if (su != null) su.OnDataUpdate -= ShowVolatileData;
		
		su = which;
		cc = comp;

		// Cost is the purchase price; Upkeep the monthly cost of material and staff at the company's
		// average salary.
		Cost = su.EffectivePrice(cc);
		Upkeep = su.TotalCost(cc.AverageEffectiveSalary, true);
		IndustryModel.Tool.ResourceValue rv = su.MainProductionValue;
		MainRes = rv.type;
		Capacity = rv.val;
		Delay = su.EffectiveDeliveryTime(cc);
		
		// ShowBaseData runs once per assignment; ShowVolatileData runs now and again on each later
		// OnDataUpdate.
		ShowBaseData();
		ShowVolatileData();
		
		su.OnDataUpdate += ShowVolatileData;
	}
}
