/*
 * A large trader list entry. It fills an info bar, shows the unit's model through the preview
 * camera's render texture, and raises OnUnitClick with the entry's unit when Buy is clicked.
 */
using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Unit;

public class UnitTraderBigEntry : UnitListEntryBase {

    public UnitInfoBar info;
    public UIButton btBuy;
    public UITexture tex;
    public UnitCamControl ucc;

    public event UnitClickEvent OnUnitClick;

    public override void SetUnit(SingleUnit su, Company cc) {
        base.SetUnit(su, cc);
        info.SetUnit(su, cc);
        
        tex.mainTexture = ucc.cam.targetTexture;
        // Units of the player's MainCompany load from the HQ model folder.
        ucc.ShowUnit(su.Unit.model, cc is MainCompany);

        EventDelegate.Add(btBuy.onClick, BuyClicked);
    }

    private void BuyClicked() {
        if (OnUnitClick != null)
            OnUnitClick(su);
    }

    void Start() {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
