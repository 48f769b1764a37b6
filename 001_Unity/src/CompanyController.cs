/*
 * Shows the selected company in the HUD and drives its site scene. SetCompany moves the
 * OnDataUpdate subscription to the new company, clears the inoperative-unit items and hands the
 * company to each CompanyControllerCC. UpdateDisplay then refreshes the bars, help texts,
 * inoperative-unit grid, scene progress levels, mission timer and the CC panels. InitCompanyScene
 * must run first, because it sets ccReady only after choosing and applying levelsets, and until
 * then UpdateDisplay does nothing. Start creates inopList and wires the header buttons, and
 * OnDestroy drops the subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using IndustryModel.Tool;


public class CompanyController : MonoBehaviour {
	
	public Color positive = Color.green;
	public Color negative = Color.red;
	
	//## finals
	public CompanyControllerCC[] commonData;

	public PosNegBar barOpinionPub, barOpinionMarket, barOpinionGov;
	
	public Translate maintHelp, safetyHelp;
	
	public UIButton btOpinionPub,btOpinionMarket,btOpinionGov,
		btMaint,btSafety;
	
	public UIColorProgressBar barMaint, barSafety;

	public Translate missionTimeLeft;
	
	//##inop units
	public UIGrid inopGrid;
	
	public GameObject inopElementPrefab;
	
	public GOPool tooltipPool;
	
	/// <summary>
	/// Stays false until InitCompanyScene finishes; while it is false UpdateDisplay returns without
	/// touching anything.
	/// </summary>
	public bool ccReady;
	
	private List<UnitProgressItem> inopList;
	
	//## finals
	//Current company 
	private  IndustryModel.Data.Company cc;
	public IndustryModel.Data.Company CurrentCompany
	{
		get { return cc; }
		set { SetCompany(value); }
	}
	/// <summary>
	/// Selecting the current company again is a no-op. Switching unsubscribes from the old company
	/// and destroys its inoperative-unit items, which relies on Start having created inopList. The
	/// timer label is shown only when the active scenario has a timeout.
	/// </summary>
	public void SetCompany(IndustryModel.Data.Company which) {
		if ( cc == which) {
			return;
		}
		if ( cc != null ) {
			cc.OnDataUpdate -= UpdateDisplay;
			foreach ( UnitProgressItem upi in  inopList ) {
				Destroy(upi.gameObject);
			}
			inopList.Clear();
		}
		if ( IndustryModel.Scenario.GameScenario.active.HasTimeout()) {
			missionTimeLeft.gameObject.SetActive(true);
		}else{
			missionTimeLeft.gameObject.SetActive(false);
		}
		cc = which;
		cc.OnDataUpdate += UpdateDisplay;
		foreach ( CompanyControllerCC ccc in commonData ) {
			ccc.SetCompany(cc);
		}
		UpdateDisplay();
		
	}

	public void UpdateDisplay() {
		if ( ! ccReady ) {
			return;
		}
		// The bars, help keys and slow PR colours all depend on barOpinionPub being assigned; the
		// inop, scene, timer and CC updates below run either way.
		if ( barOpinionPub != null ) {
			// Opinions are scaled by a tenth for the bar, so an opinion of 7 shows as 0.7.
			barOpinionPub.Value = cc.OpinionPublic / (float)10.0 ;
			barOpinionMarket.Value = cc.OpinionMarket / (float)10.0 ;
			barOpinionGov.Value = cc.OpinionGov / (float)10.0 ;
			float maint, safety;
			maint = cc.MaintenanceCoverage;
			safety = cc.SafetyCoverage;
			// Maintenance coverage is halved, so 1.0 fills half the bar and 2.0 fills it; safety
			// coverage is used as is.
			barMaint.Value = maint / 2f;
			barSafety.Value = safety;
			
			if ( maintHelp != null) {
				// The first upper bound the coverage does not exceed picks the key; for example,
				// 0.95 passes 0.5 and 0.9 and stops at 1.1.
				if (maint <= 0.5f) {
					maintHelp.LangKey = "tt_maint_less50";
				}else if ( maint <= 0.9f) {
					maintHelp.LangKey = "tt_maint_less90";
				}else if ( maint <= 1.1f) {
					maintHelp.LangKey = "tt_maint_less110";
				}else if ( maint <= 1.5f) {
					maintHelp.LangKey = "tt_maint_less150";
				}else {
					maintHelp.LangKey = "tt_maint_more110";
				}
			}
			if ( safetyHelp != null) {
				if ( safety <= 0.25f) {
					safetyHelp.LangKey = "tt_safety_less25";
				}else if ( safety <= 0.50f) {
					safetyHelp.LangKey = "tt_safety_less50";
				}else if ( safety <= 0.95f) {
					safetyHelp.LangKey = "tt_safety_less80";
				}else {
					safetyHelp.LangKey = "tt_safety_more80";
				}
			}
			
			//Slow/low freq items
			UpdateSlowData();
			
		}
	
		UpdateInopUnits();
		UpdateCompanyScene();
		if ( missionTimeLeft.gameObject.activeSelf ) {
			DateTime due = IndustryModel.Scenario.GameScenario.active.GetTimeout();
			// The remaining time is the scenario deadline minus the current game time, formatted
			// and placed into parameter 0 of the label.
			missionTimeLeft.UpdateSingleParam(0, IndustryModel.Loca.GetTimespan(due-TimeController.inst.TimeCont.CurrentTime, true, false));
		}
		foreach ( CompanyControllerCC ccc in commonData) {
			ccc.UpdateDisplay();
		}
		
	}
	
	/// <summary>
	/// Adds a progress item for each non-operational unit not yet listed, matched by UniqueID, then
	/// lets every listed item update itself.
	/// </summary>
	private void UpdateInopUnits() {
		bool updateCells = false;
		foreach ( IndustryModel.Unit.SingleUnit su in cc.units ) {
			//Unit NOT operational?
			if ( ! su.IsOperational ) {
				//## Add from Inop list
				bool found = false;
				
				foreach ( UnitProgressItem upi in inopList ) {
					if ( upi.UniqueId == su.UniqueID) {
						found = true;
						break;
					}
				}
				if ( ! found ){
					GameObject go = NGUITools.AddChild(inopGrid.gameObject, inopElementPrefab);
					UnitProgressItem upi = go.GetComponent<UnitProgressItem>();
					// If the prefab lacks UnitProgressItem, only an error is logged and the added
					// child stays in the grid.
					if ( upi == null) {
						Debug.LogError("CompanyController.UpdateInopUnits: Prefab doesn't contain UnitProgressItem");
					}else{
						upi.SetUnit(su);
						upi.OnDone += new UnitProgressItem.DoneEvent(HandleOnDone);
						inopList.Add(upi);
						updateCells = true;
					}
				}
			}
			
		}
		
		//Horrible nested loop, limited by list size
		for ( int batchidx = 0; batchidx < inopList.Count; batchidx++) {
			
			 UnitProgressItem upi = inopList[batchidx];
			// notfound becomes true once the unit is no longer in cc.units; each item scans all
			// units, so the cost grows with list size times unit count.
			bool notfound = System.Linq.Enumerable.Count( cc.units, (x)=> x.UniqueID == upi.UniqueId) == 0;
			// When UpdateProgress returns true, the index steps back so that the entry moving into
			// this slot is not skipped if the current item was removed during the call, for
			// example through HandleOnDone.
			if ( upi.UpdateProgress(notfound) ) {
				batchidx--;
			}
		}
		if ( updateCells ) {
			inopGrid.Reposition();
		}
		
	}
	/// <summary>
	/// Called when an item reports it is done: the item leaves inopList, and the grid is
	/// repositioned two frame-ends later through InopReposition.
	/// </summary>
	void HandleOnDone (UnitProgressItem sender)
	{
		if ( inopList.Contains(sender)) {
			inopList.Remove(sender);
		}
		StartCoroutine(InopReposition());
	}
	System.Collections.IEnumerator InopReposition() {
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		inopGrid.Reposition();
	}
	
	private void UpdateSlowData() {
		if ( cc != null) {
			PublicRelations.UpdatePRValuesColor(cc,barOpinionPub.effect, barOpinionMarket.effect, barOpinionGov.effect, positive, negative );
		}
	}
	
	//Progressstates for overstock and understock will be handled in UpdateCompanyscene/progress
	
	struct assignVal {
		public IndustryModel.Data.CompanySite.ProgressType pt;
		public float stepping;
		public assignVal(IndustryModel.Data.CompanySite.ProgressType _pt, float _step ) {
			pt = _pt;
			stepping = _step;
		}
	}
	
	/// <summary>
	/// Each ProgressType that is an index of site.progressSet and is known to SceneManager.progress
	/// gets a random levelset once; progressSetInitialized then keeps a saved site's choice on
	/// later calls.
	/// </summary>
	public void InitCompanyScene() {
		IndustryModel.Data.CompanySite site = cc.site;
		BuildingPlacement bp = SceneManager._i.buildMode.bp;
		bp.debugSpawn = false;
		
		int i=0;
		//Select a levelset randomly for each available progresstype
		if (!site.progressSetInitialized) {
			for (int pti=0; pti < site.progressSet.Length;pti++) {
				IndustryModel.Data.CompanySite.ProgressType pt = (IndustryModel.Data.CompanySite.ProgressType)pti;
				if ( SceneManager.progress.ContainsKey(pt) ){
					site.progressSet[pti] = IndustryModel.Tool.GlobalTools.RandGen.Next(SceneManager.progress[pt].GetLevelsetCount());
					i++;
				}
			}
			site.progressSetInitialized = true;
		}else{
			//site is saved
		}
		// Applies every stored levelset, including any that were never randomized, by treating the
		// array index as the ProgressType value.
		for (int pti=0; pti < site.progressSet.Length;pti++) {
			IndustryModel.Data.CompanySite.ProgressType pt = (IndustryModel.Data.CompanySite.ProgressType)pti;
			SceneManager.SetLevelset(pt,site.progressSet[pti]);
		}
		bp.InitializeScene(cc, tooltipPool);
		// ccReady must be set before UpdateDisplay is called, otherwise it returns early.
		ccReady = true;
		UpdateCompanyScene();
		UpdateDisplay();
		if ( cc is IndustryModel.Data.MainCompany ) {
			return;
		}
		if ( SceneManager.progress.Count == 0) {
			Debug.LogWarning("Initializing Company Scene failed, Scenemanager.Progress not initialized");
			return;
		}
	}
	
	/// <summary>
	/// Recomputes scene progress levels from company sums; it does nothing until
	/// SceneManager.progress has entries.
	/// </summary>
	public void UpdateCompanyScene() {
		if ( SceneManager.progress.Count == 0 ) {
			return;
		}
		//This implementation is a hack to reset all children of our c companies groups to negative  
		if ( SceneManager.progress.Count > 0 ) {
			int i = 0;
			// Resets progress types 0 to 9 to -1 before the new levels are set, handling lpt and
			// lpt+5 on each of the five passes.
			for(int lpt=i; lpt < 5 ; lpt++) {
				SceneManager.SetProgress((IndustryModel.Data.CompanySite.ProgressType)lpt,-1);
				SceneManager.SetProgress((IndustryModel.Data.CompanySite.ProgressType)(lpt+5),-1);
			}
			
			Dictionary<IndustryModel.Tool.Resource,assignVal> actionMap = new Dictionary<IndustryModel.Tool.Resource, assignVal>() { 
				{Resource.MACHINE,new assignVal(IndustryModel.Data.CompanySite.ProgressType.MACHINE_COUNT,200f)},
				{Resource.WORKER,new assignVal(IndustryModel.Data.CompanySite.ProgressType.WORKER_COST,6000)},
				{Resource.TRUCK,new assignVal(IndustryModel.Data.CompanySite.ProgressType.TRUCK_COUNT,4000)},
				{Resource.GOLD,new assignVal(IndustryModel.Data.CompanySite.ProgressType.CASH_BUILDINGS,50)},
				{Resource.COPPER,new assignVal(IndustryModel.Data.CompanySite.ProgressType.STORAGE_LEVEL,100)},
				{Resource.COMPUTER,new assignVal(IndustryModel.Data.CompanySite.ProgressType.COMPUTER_BUILDINGS,2000)}				
			};
			
			// Each mapped resource sets a level of floor(sum / stepping). For example, a MACHINE
			// sum of 450 with stepping 200 gives 2, a sum of 150 gives 0, and zero or less gives
			// -1.
			foreach(Resource r in actionMap.Keys) {
				float val = cc.GetSum(r,true,true,true,true);
				assignVal actVal = actionMap[r];
				if ( val >= actVal.stepping ) {
					SceneManager.SetProgress(actVal.pt, Mathf.FloorToInt(val / actVal.stepping));
				}else{
					if ( val > 0) {
						SceneManager.SetProgress(actVal.pt, 0);
					}else{
						SceneManager.SetProgress(actVal.pt, -1);
					}
				}
			}
			// The energy sum is negated and then divided per quality type; for example, eng 200
			// gives air 2, water 8 and soil 3.
			float eng = cc.GetSum(Resource.ENERGY,false,true,true,true) * -1;
			SceneManager.SetProgress(IndustryModel.Data.CompanySite.ProgressType.AIR_QUALITY,Mathf.FloorToInt(eng/80f));
			SceneManager.SetProgress(IndustryModel.Data.CompanySite.ProgressType.WATER_QUALITY,Mathf.FloorToInt(eng/25f));
			SceneManager.SetProgress(IndustryModel.Data.CompanySite.ProgressType.SOIL_QUALITY,Mathf.FloorToInt(eng/60f));	
		}
	}
	
	//## ui events
	
	void Start() {
		inopList = new List<UnitProgressItem>();
		EventDelegate.Add(btOpinionPub.onClick, HeaderBarClick);
		EventDelegate.Add(btOpinionMarket.onClick, HeaderBarClick);
		EventDelegate.Add(btOpinionGov.onClick, HeaderBarClick);
		EventDelegate.Add(btMaint.onClick, HeaderBarClick);
		EventDelegate.Add(btSafety.onClick, HeaderBarClick);
	}
	
	void OnDestroy() {
		// The company outlives the scene's controller, so it must not keep calling it.
		if ( cc != null ) {
			cc.OnDataUpdate -= UpdateDisplay;
		}
	}
	
	/// <summary>
	/// UIButton.current tells which wired button fired: the opinion buttons open the pr window, and
	/// the maintenance or safety buttons open otheroverview.
	/// </summary>
	void HeaderBarClick() {
		WindowMCP window = WindowMCP.inst;
		if ( UIButton.current == btOpinionPub || UIButton.current == btOpinionMarket || UIButton.current == btOpinionGov) {
			window.ShowWindow("pr");
		}
		if ( UIButton.current == btMaint || UIButton.current == btSafety) {
			window.ShowWindow("otheroverview");
		}
	}
}
