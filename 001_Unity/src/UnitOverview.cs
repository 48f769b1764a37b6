/*
 * Lists a company's units, filtered by product and unit type, opens the unit view on a click, and
 * asks for confirmation before selling a unit or paying for a repair. After a sale or repair, Show
 * is called again.
 */
using System.Collections.Generic;
using UnityEngine;
using IndustryModel;
using IndustryModel.Tool;
using IndustryModel.Unit;

/// <summary>
/// Unit overview screen.
/// </summary>
public class UnitOverview: UnitScreen {
    SingleUnit cunit;
    
    protected override void Start() {
        base.Start();
    }
    
    protected override void UpdateByFilters() {
        filteredUnits.Clear();
        foreach(var u in cc.units) {

            // When a product filter is set and the unit's value for that product is not positive,
            // the unit is left out. Otherwise the type filter chooses: 1 keeps vehicles, 2
            // machines, 3 buildings, and 0 keeps every unit.
            if ((pFilt != 0) && (u.Property[prodFilter[pFilt]] <= 0f)) {}
            else if(tFilt != 0) {
                if(tFilt==1 && !(u is Vehicle))
                    continue;
                if(tFilt==2 && !(u is Machine))
                    continue;
                if(tFilt==3 && !(u is Building))
                    continue;
                filteredUnits.Add(u);
            }
            else {
                filteredUnits.Add(u);
            }
        }
    }
    
    protected override void HandleOnUnitClick(IndustryModel.Unit.SingleUnit su) {
        // Passes the filtered list as well, so the unit view browses the same selection.
        WindowMCP.inst.unitview.DisplayList = filteredUnits;
        WindowMCP.inst.unitview.ShowExistingUnit(su);
    }
    
    /// <summary>
    /// Result 1 is the confirmation. The unit picked in HandleOnAction is sold, and buildings and
    /// machines get different messages.
    /// </summary>
    private void ConfirmSell(int res) {
        if(res==1) {
            cc.SellUnit(cunit);
            if(cunit is Building) {
                Dialog.Show("message_buildingdismantled", null);
            } else {
                Dialog.Show("message_machinesold", null);
            }
            Show();
        }
    }
    
    /// <summary>
    /// Handles on unit action.
    /// </summary>
    private void HandleOnAction(UnitView.ViewAction which, UnitView sender) {
        // Sell and repair actions are ignored in trader mode or when DirectUnitView is set.
        if(traderMode || DirectUnitView)
            return;
        if(which == UnitView.ViewAction.Main) {
            cunit = sender.Data;
            if(cunit is Building) {
                // SellPrice is negated for buildings, so the dismantle dialog shows the sign
                // flipped.
                Dialog.ShowConfirm(Loca.Get("dialog_confirmdismantlebuilding", GlobalTools.nf(-cunit.SellPrice(cc))), new Dialog.DlgResult(ConfirmSell));
            } else {
                Dialog.ShowConfirm(Loca.Get("dialog_confirmsellmachine", GlobalTools.nf(cunit.SellPrice(cc))), new Dialog.DlgResult(ConfirmSell));
            }
        }
        
        if(which == UnitView.ViewAction.Add) {
            cunit = sender.Data;
            // The repair confirmation is offered only when IsOperational is true; the repair date
            // is the current game time.
            if(cunit.IsOperational) {
                // cost to repair
                Dialog.ShowConfirm(Loca.Get("dialog_confirmrepair", GlobalTools.nf(cunit.RepairCost)), (int res)=>{
                    if(res==1) {
                        cunit.RepairUnit(TimeController.inst.CurrentTime);
                        Show();
                    }
                });
            }
        }
    }
    
    public override void Show() {
        base.Show();

        traderMode = false;
    }
    
    public void ShowUnit(SingleUnit su) {
        base.Show();

        traderMode = false;
        // Opens the window and goes straight to the given unit, using the current filtered list.
        HandleOnUnitClick(su);
    }
}
