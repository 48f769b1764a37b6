using UnityEngine;
using IndustryModel.Data;
using System.Collections.Generic;
using IndustryModel.Tool;

/// <summary>
/// Display current values and progress for the production chain.
/// </summary>
public class ProductionOverview : CompanyWindow {
	/// <summary>
	/// Display for Detonation.
	/// </summary>
	public ProductionDisplay pdDetonation;
	/// <summary>
	/// Display for Collection.
	/// </summary>
	public ProductionDisplay pdCollection;
	/// <summary>
	/// Display for Transport.
	/// </summary>
	public ProductionDisplay pdTransport;
	/// <summary>
	/// Display for Refinery.
	/// </summary>
	public ProductionDisplay pdRefinery;
	/// <summary>
	/// Display for Storage.
	/// </summary>
	public ProductionDisplay pdStorage;
	/// <summary>
	/// Display for Logistics.
	/// </summary>
	public ProductionDisplay pdLogistics;
	
	/// <summary>
	/// Translate control for admitting yield.
	/// </summary>
	public Translate yieldInfo;
	
	Dictionary<Resource, ProductionDisplay> r2p;
	List<Resource> pchain;
	
	/// <summary>
	/// Initialize everything for the production display.
	/// </summary>
	void InitArrays() {
		foreach (KeyValuePair<Resource, ProductionDisplay> kvp in r2p) {
			kvp.Value.Resource = kvp.Key;
		}
		pchain = new List<Resource>();
		// The chain is rebuilt on every SetCompany call.
		pchain.AddRange(IndustryModel.Tool.GlobalTools.ProductionChain);
	}
	
	protected override void Start()
	{
		base.Start();
		r2p = new Dictionary<Resource, ProductionDisplay>();
		// Storage is always registered, so pdStorage must be assigned.
		r2p.Add(Resource.storage, pdStorage);
		if (pdDetonation != null)
			r2p.Add(Resource.detonation, pdDetonation);
		if (pdCollection != null)
			r2p.Add(Resource.collection, pdCollection);
		if (pdTransport != null)
			r2p.Add(Resource.transport, pdTransport);
		if (pdRefinery != null)
			r2p.Add(Resource.refinery, pdRefinery);
		if (pdLogistics != null)
			r2p.Add(Resource.logistics, pdLogistics);
	}

	/// <summary>
	/// Update the yield display.
	/// </summary>
	void UpdateYield() {
		yieldInfo.UpdateParams(GlobalTools.nf(cc.site.yield / 100f, "P2"), GlobalTools.nf(cc.EffectiveProduction, "N0"), cc.site.commodity.UnitShort);
	}
	
	/// <summary>
	/// Also set up the pump manager.
	/// </summary>
	/// <param name="newcomp">A new company.</param>
	public override void SetCompany (Company newcomp)
	{
		InitArrays();
		base.SetCompany (newcomp);
		// Collection is only present when pdCollection was assigned.
		if (r2p.ContainsKey(Resource.collection) && r2p[Resource.collection] is ProductionPumpDisplay) {
			(r2p[Resource.collection] as ProductionPumpDisplay).SetCompany(cc);
		}
	}
	
	/// <summary>
	/// Sets up data, this is a stateless update.
	/// </summary>
	protected override void UpdateData() {
		base.UpdateData();
		float maxcap = 0;
		
		// All chain stages share one scale, the largest capacity among them, so their bars can be
		// compared.
		foreach(Resource r in r2p.Keys) {
			if (this.pchain.Contains(r))
				maxcap = Mathf.Max(maxcap, cc.GetSum(r, true, true, false, true));
		}
		float gload = cc.RawProduction;
		UpdateYield();
		foreach(KeyValuePair<Resource, ProductionDisplay> kvp in r2p) {
			kvp.Value.Capacity = cc.GetSum(kvp.Key, true, true, false, true);
			if (pchain.Contains(kvp.Key)) {
				kvp.Value.MaxCapacity = maxcap;
				// Every chain stage shows the raw production as its load.
				kvp.Value.Load = gload;
			} else {
				kvp.Value.MaxCapacity = kvp.Value.Capacity;
			}
		}
		pdStorage.Load = (float)cc.CommodityStorage;
		if (pdLogistics != null) {
			// Logistics load is its capacity minus the maximum remaining logistics capacity.
			pdLogistics.Load = (float)(pdLogistics.MaxCapacity - cc.MaximumLogCapacity);
		}
		
		foreach(ProductionDisplay pd in r2p.Values) {
			pd.UpdateDisplay();
		}
	}
	
	/// <summary>
	/// Update and show the window.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		UpdateData();
	}
}
