using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Formular um ein beliebiges Feld eines anderen Spielers zu bewerten und Daten hierzu anzuzeigen.
/// </summary>
public class OilfieldInfoWindow : CompanyWindow {
	public RegionWindow.FieldDescriptionData FieldData;
	public UIButton btViewOnMap;
	public RegionWindow regwin;
	
	protected override void Start () {
		base.Start();
		EventDelegate.Add(btViewOnMap.onClick, ViewOnWorldmap);
	}

	/// <summary>
	/// Sprungbefehl, zeige dieses Feld auf der Weltkarte.
	/// </summary>
	void ViewOnWorldmap() {
		var cr = cc.site.Region;
		var reg = GameControl.inst.game.scenario.worldmap[cr];
		// Stays -1 when no site of the region belongs to this company, and then nothing happens.
		int cs = -1;
		for(int i = 0; i < reg.sites.Length; i++) {
			MapSite ms = reg.sites[i];
			if (ms.Owner == cc) {
				cs = i;
				break;
			}
		}
		if (cs != -1) {
			Hide();
			WindowMCP.inst.ShowLocation("viewmap");
			// cs is the index of the owned site inside the region's site array, as expected by
			// ShowRegionSite.
			regwin.ShowRegionSite(cr, cs);
		}
	}
	
	/// <summary>
	/// Suche Daten zusammen um Informationen zu diesen einblenden zu können.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		
		var cr = cc.site.Region;
		var reg = GameControl.inst.game.scenario.worldmap[cr];
		MapSite ms = null;
		foreach(MapSite m in reg.sites) {
			if (m.Owner == cc) {
				ms = m;
				break;
			}
		}
		// Without a matching map site there is no data to compile, so the window closes again and
		// an error dialog is shown.
		if (ms == null) {
			Hide();
			Dialog.Show("PANIC: No MapSite found for Companysite", null);
			return;
		}
		
		regwin.CompileSiteData(ms, FieldData);
	}
}
