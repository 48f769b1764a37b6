/*
 * Runs a linear tutorial plus one-time hint windows. Start builds tutOrder and tutdic from the
 * tutwins array, skipping empty entries, so steps follow the array order, not the enum;
 * currentStep indexes tutOrder. Init starts at step 0, and game code reports progress through the
 * static Event with strings such as "winopen_x", "winclose_x" or "msg_x". A matching event for the
 * current step calls ShowNextStep, which hides the current element, increments and shows the next.
 * Going past the last step ends the tutorial and opens the scenario window.
 */
using System;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Setup;
using UnityEngine;
using Data = IndustryModel.Data;
using Unit = IndustryModel.Unit;
using Setup = IndustryModel.Setup;

public class TutorialControl : MonoBehaviour {

    [Header("Window and Buttons")]
    public UIButton btShowAgain;
    public GameObject tutorialButton;

    [Serializable]
    public class TutWindow {
        public TutStep step;
        public TutorialElement el;
    }
    /// <summary>
    /// A step listed twice gets two entries in tutOrder, but tutdic keeps only the later element,
    /// so both positions show it.
    /// </summary>
    public TutWindow[] tutwins;
    /// <summary>
    /// Start adds these with Dictionary.Add, so a repeated step throws there.
    /// </summary>
    public TutWindow[] tutOnce;

    public enum TutStep {
        Welcome,
        TestDrill, PlaceTestDrill,
        TimeControl,
        Pump,
        PlacePump,
        PlaceOtherProd,
        SafetyMaint,
        Cash, Cash2, WorldMarket, SellOil, Contracts,
        EverythingElse,
        WorldMap, HQ, TimeControl2, PlaceRefinery, PlaceStorage, PlaceLogistics, SafetyMaint2, SafetyMaint3,
        ToWorldMap, ToHQ, RegionWindow, ProdOverview, ProdOverview2, ContractPlanner
    }

    [Header("Controllers")]
    public CompanyController compcont;
    public BuildMode bm;
    /// <summary>
    /// Gates the one-time windows separately; ending the main tutorial through ShowCurrentStep
    /// leaves this flag set.
    /// </summary>
    public static bool tutorialOnceActive;

    [Header("Tutorial Settings")]
    public string[] prodID = { "prospect_min", "pumpe_pferd", "verb_sepa", "lager_klein", "pipe_nat" };
    public string[] unitsToInit = { "prospect_min", "pumpe_gas", "verb_sepa", "lager_klein", "pipe_nat", "sic_prev", "wart_roust" };

    /// <summary>
    /// The current element's Show result: true makes a background click advance, false makes it
    /// only hide the step.
    /// </summary>
    private bool continueOnClick;
    private Dictionary<TutStep, TutorialElement> onceWin;

    private List<TutStep> tutOrder;
    /// <summary>
    /// The range is for the inspector only; the code checks against tutOrder.Count.
    /// </summary>
    [Range(0, 26)]
    public int currentStep;

    /// <summary>
    /// Set in Start, and each static entry point does nothing while it is null.
    /// </summary>
    private static TutorialControl _i;
    private Data.Company cc;
    private Dictionary<TutStep, TutorialElement> tutdic;
    TutorialElement currentOnceWin;

    public static bool tutorialActive = false;


    /// <summary>
    /// Hides only the step elements; an open one-time window stays up. complete also hides the
    /// tutorial button and drops the storage subscription.
    /// </summary>
    public void HideTutorial(bool complete = false) {
        if (complete) {
            tutorialButton.SetActive(false);
            if (cc != null) cc.OnDataUpdate -= CheckStorage;
        }
        foreach (var t in tutwins) {
            if (t.el != null) t.el.Hide();
        }
    }
    public void ShowNextStep() {
        HideCurrentStep();
        currentStep++;
        ShowCurrentStep();
    }

    private void HideCurrentStep() {
        if (currentStep < 0) currentStep = 0;
        if (currentStep >= tutOrder.Count || tutorialActive == false) return;
        TutStep ct = tutOrder[currentStep];
        tutdic[ct].Hide();
    }
    public void ShowCurrentStep() {
        if (currentStep < 0) {
            Debug.LogWarning("Tut: Resetting currentStep to 0");
            currentStep = 0;
        }
        // This branch also handles ShowNextStep after the last step: currentStep equals the count,
        // so the tutorial ends and the scenario window opens.
        if (currentStep >= tutOrder.Count || tutorialActive == false) {
            HideTutorial(true);
            tutorialActive = false;
            WindowMCP.inst.ShowWindow("scenario");
            return;
        };

        TutStep ct = tutOrder[currentStep];
        if (tutdic.ContainsKey(ct) == false) {
            Debug.LogWarning("Tutorial Step " + tutOrder[currentStep] + " not implemented");
            return;
        }


        TutorialElement curele = tutdic[ct];
        continueOnClick = curele.Show();
        int prodindex = -1;

        // WorldMap, HQ, SafetyMaint2, SafetyMaint3, ToWorldMap, RegionWindow, ProdOverview2 and
        // ContractPlanner reach default: their element stays shown, but its additional objects are
        // left as they are.
        switch (ct) {
            case TutStep.Welcome: TutstepWelcome(curele); break;
            case TutStep.TestDrill: prodindex = 0; break;
            case TutStep.Pump: prodindex = 1; break;
            case TutStep.PlaceRefinery: prodindex = 2; break;
            case TutStep.PlaceStorage: prodindex = 3; break;
            case TutStep.PlaceLogistics: prodindex = 4; break;
            case TutStep.EverythingElse:
                TutstepActivate(curele); TutstepInitFinalMarket(); break;
            case TutStep.Cash2: TutstepTrackStorage(); break;

            case TutStep.PlaceTestDrill:
            case TutStep.TimeControl:
            case TutStep.PlacePump:
            case TutStep.PlaceOtherProd:
            case TutStep.SafetyMaint:
            case TutStep.Cash:
            case TutStep.WorldMarket:
            case TutStep.SellOil:
            case TutStep.Contracts:
            case TutStep.TimeControl2:
            case TutStep.ToHQ:
            case TutStep.ProdOverview:
                TutstepActivate(curele);
                break;
            
            default: Debug.LogError("Unhandled Tutorial Step " + ct); break;
        }

        // Example: Pump gives index 1, so the market holds only one prodID[1] building priced
        // 100000 with delivery time 0.25.
        if (prodindex > -1) {
            TutstepActivate(curele);
            TutstepPrepareMarketStep(prodindex);
        }
    }

    public static bool Visible {
        // Expects a started instance; once the tutorial ends, tutorialActive is false and
        // short-circuits before the index.
        get { return tutorialActive && _i.currentStep >= 0 && _i.tutdic[_i.tutOrder[_i.currentStep]].Visible; }
    }

    void TutstepWelcome(TutorialElement te) {
        foreach (var g in te.additional) {
            g.SetActive(false);
        }
    }

    void TutstepActivate(TutorialElement te) {
        foreach (var g in te.additional) {
            g.SetActive(true);
        }
    }

    /// <summary>
    /// Restocks the market with one new building per unitsToInit id, without the price and delivery
    /// overrides of the single-unit steps.
    /// </summary>
    void TutstepInitFinalMarket() {
        var um = GameControl.inst.game.unitmarket;
        um.NewUnitMarket.Clear();
        foreach (var s in unitsToInit) {
            var bu = BaseGameData.inst.baseunit[s];
            var u = new Unit.Building(bu);
            um.NewUnitMarket.Add(u);
        }
    }

    void TutstepPrepareMarketStep(int step) {
        var um = GameControl.inst.game.unitmarket;
        um.NewUnitMarket.Clear();
        var thePump = BaseGameData.inst.baseunit[prodID[step]];
        var u = new Unit.Building(thePump);
        u.price = 100000;
        u.deliveryTime = 0.25f;
        um.NewUnitMarket.Add(u);
    }

    /// <summary>
    /// The subscription stays in place until the company holds at least 300 in storage; then it
    /// removes itself and moves forward. Showing the step again replaces it, and the tutorial's
    /// end removes it.
    /// </summary>
    void TutstepTrackStorage() {
        if (cc != null) cc.OnDataUpdate -= CheckStorage;
        cc = GameControl.inst.game.CurrentCompany;
        cc.OnDataUpdate += CheckStorage;
    }
    void CheckStorage() {
        if (cc.CommodityStorage >= 300) {
            cc.OnDataUpdate -= CheckStorage;
            ShowNextStep();
        }
    }
    void Start() {
        tutorialButton.SetActive(true);
        _i = this;

        // Each one-time window can show once, because CheckOnce removes its entry after showing
        // it.
        onceWin = new Dictionary<TutStep, TutorialElement>();
        foreach (var t in tutOnce) {
            if (t.el != null) {
                onceWin.Add(t.step, t.el);
                EventDelegate.Add(t.el.btBackground.onClick, HandleOncewinClick);
            }
        }

        tutOrder = new List<TutStep>();

        tutdic = new Dictionary<TutStep, TutorialElement>();

        EventDelegate.Add(btShowAgain.onClick, HandleShowAgain);

        foreach (var t in tutwins) {
            if (t.el == null) {
                continue;
            }
            // Every step shares one click handler, so what a click does depends only on
            // currentStep.
            EventDelegate.Add(t.el.btBackground.onClick, HandleTutorialClick);
            tutdic[t.step] = t.el;
            tutOrder.Add(t.step);
        }
        // Nothing is shown until Init is called.
        HideTutorial();
    }

    private void HandleShowAgain() {
        TutStep ct = tutOrder[currentStep];
        if (tutdic.ContainsKey(ct) == false) {
            Debug.LogWarning("Tutorial Step " + tutOrder[currentStep] + " not implemented");
            return;
        }

        var e = tutdic[ct];

        if(e.gameObject.activeSelf) {
            // ShowCurrentStep then shows the same step again.
            e.Hide();
        }
        ShowCurrentStep();
    }

    void HandleOncewinClick() {
        if (currentOnceWin != null) {
            currentOnceWin.Hide();
            currentOnceWin = null;
        }
    }

    /// <summary>
    /// When continueOnClick is false, the step only hides and stays current, so its matching event
    /// can still advance it.
    /// </summary>
    void HandleTutorialClick() {
        try {
            if (continueOnClick)
                ShowNextStep();
            else
                HideCurrentStep();
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }
    public static void Event(string cap) {
        if (_i != null) {
            if (tutorialActive || tutorialOnceActive) {
                try {
                    _i.HandleEvent(cap);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }
    /// <summary>
    /// Restarts from step 0 on every call, but one-time windows already shown stay used.
    /// </summary>
    public static void Init() {
        if (_i != null) {
            tutorialActive = true;
            tutorialOnceActive = true;
            _i.currentStep = 0;
            _i.ShowCurrentStep();
        }
    }
    public static void Hide() {
        if (_i != null) {
            tutorialActive = false;
            tutorialOnceActive = false;
            _i.HideTutorial(true);
        }
    }
    void HandleEvent(string cap) {
        // Runs before the main-tutorial checks, so one-time windows still appear after the main
        // tutorial has ended.
        if (tutorialOnceActive) HandleEventOnce(cap);

        if (currentStep < 0) currentStep = 0;
        if (currentStep >= tutOrder.Count || tutorialActive == false) return;

        if (cap.StartsWith("winopen_")) StepHandleWindowOpen(cap);
        if (cap.StartsWith("winclose_")) StepHandleWindowClose(cap);
        else if (cap.StartsWith("msg_")) StepHandleMessage(cap);
        else {
            switch (cap) {
                default: Debug.Log("Tut received unspecific event of name " + cap); break;
            }
        }
    }
    void HandleEventOnce(string cap) {
        // Only window-open events name a window, e.g. "winopen_hq" gives "hq".
        if (cap.StartsWith("winopen_")) {
            string caps = cap.Substring(8);
            if (caps == "hq") CheckOnce(TutStep.HQ);
            if (caps == "worldmap") CheckOnce(TutStep.WorldMap);
        }
    }
    void StepHandleMessage(string which) {
        TutStep ct = tutOrder[currentStep];
        // Strips "msg_": for example, "msg_unitcomplete_" plus prodID[2] while at PlaceRefinery
        // advances the tutorial.
        string ev = which.Substring(4);
        if (ev == "drilldone" && ct == TutStep.TimeControl) {
            ShowNextStep();
        } else if (ev == "buildingplaced" && (ct == TutStep.PlaceTestDrill || ct == TutStep.PlacePump)) {
            ShowNextStep();
        } else if (ev == "unitcomplete_" + prodID[1] && ct == TutStep.TimeControl2) {
            ShowNextStep();
        } else if (ev == "unitcomplete_" + prodID[2] && ct == TutStep.PlaceRefinery) {
            ShowNextStep();
        } else if (ev == "unitcomplete_" + prodID[3] && ct == TutStep.PlaceStorage) {
            ShowNextStep();
        } else if (ev == "unitcomplete_" + prodID[4] && ct == TutStep.PlaceLogistics) {
            ShowNextStep();
        } else {
            Debug.LogWarning("Unhandled Tutorial Message: " + which);
        }
    }
    /// <summary>
    /// Replaces any open one-time window and then forgets the step, so it never shows again.
    /// </summary>
    void CheckOnce(TutStep ts) {
        if (onceWin.ContainsKey(ts)) {
            if (currentOnceWin != null) {
                currentOnceWin.Hide();
            }
            currentOnceWin = onceWin[ts];
            currentOnceWin.Show();
            onceWin.Remove(ts);
        }
    }
    void StepHandleWindowOpen(string which) {
        TutStep ct = tutOrder[currentStep];
        string ev = which.Substring(8);
        // Opening the buy window only hides the hint; the step advances when placeunit opens.
        if (ev == "buyunits" && (ct == TutStep.TestDrill || ct == TutStep.Pump)) {
            HideCurrentStep();
        } else if (ev == "placeunit" && (ct == TutStep.TestDrill || ct == TutStep.Pump)) {
            ShowNextStep();
        } else if (ev == "market" && ct == TutStep.WorldMarket) {
            ShowNextStep();
        } else if (ev == "productionoverview" && ct == TutStep.ProdOverview) {
            ShowNextStep();
        } else if (ev == "otheroverview" && ct == TutStep.SafetyMaint) {
            ShowNextStep();
        } else if (ev == "hq" && ct == TutStep.ToHQ) {
            ShowNextStep();
        } else if (ev == "worldmap" && ct == TutStep.ToWorldMap) {
            ShowNextStep();
        } else if (ev == "contracts" && ct == TutStep.Contracts) {
            ShowNextStep();
        } else if (ev == "region" && ct == TutStep.WorldMap) {
            ShowNextStep();
        } else {
            Debug.LogWarning("Unhandeled Tutorail Window " + which);
        }
    }

    /// <summary>
    /// Unlike the open handler, closes that match nothing are ignored silently.
    /// </summary>
    void StepHandleWindowClose(string which) {
        TutStep ct = tutOrder[currentStep];
        string ev = which.Substring(9);
        if (ev == "market" && ct == TutStep.SellOil) {
            ShowNextStep();
        } else if (ev == "contracts" && ct == TutStep.ContractPlanner) {
            ShowNextStep();
        } else if (ev == "productionoverview" && ct == TutStep.ProdOverview2) {
            ShowNextStep();
        } else if (ev == "otheroverview" && ct == TutStep.SafetyMaint3) {
            ShowNextStep();
        }
    }
}
