/*
 * Shows one world-map region in a Unity UI window, lays out its sites, and lets the current player
 * survey, buy, visit or claim a start position on a site, or buy access to the region.
 * InitWorldmap must run before ShowRegion. ShowRegion sets the current region, colours the site
 * buttons and calls ShowSite, which takes the current site from the index remembered per region.
 * Each purchase checks the balance against the scenario's shutdown and warning limits, asks for
 * confirmation, calls the HQ and then redraws through ShowRegion. In network games, site buys and
 * start-position claims go through the network player, and their results come back through a
 * callback or ConfirmOwnSite.
 */
using UnityEngine;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;
using System.Text;
using IndustryModel.Scenario;
using System;

/// <summary>
/// Window provides survey and purchase interface for a selected Region.
/// </summary>
public class RegionWindow : BaseWindow
{
  /// <summary>
  /// Set to the site caption in ShowSite; its text is also the site name passed to BuySite and
  /// shown in the buy confirmation.
  /// </summary>
  public UILabel capField; // 'caption area' 

  /// <summary>
  /// Two caption/value label pairs filled by CompileSiteData: the first pair holds the upper block,
  /// the second the lower block, and captions and values are written line by line so rows align.
  /// </summary>
  [Serializable]
  public struct FieldDescriptionData
  {
    public UILabel descriptionField;
    public UILabel descriptionFieldData;
    public UILabel descriptionField2;
    public UILabel descriptionFieldData2;
  }

  /// <summary>
  /// Passed by value to CompileSiteData, but the fields are label references, so setting their text
  /// still reaches the shown labels.
  /// </summary>
  public FieldDescriptionData FieldData;

  public UILabel stateField;
  public UISprite spField;

  public GameObject accessRegion;
  public Translate accessRegionCost;
  public UIButton btAccessRegion;
  public UIButton btSurvey;
  public UIButton btBuy;
  public UIButton btVisit;
  public UIButton btStartPos;
  public GameObject thisSiteButtons;

  public Translate capRegion;     // region caption translation
  public UITexture texField;
  /// <summary>
  /// Animated in ShowSite to the selected site button's position and colour.
  /// </summary>
  public RegionPosAnim posanim;
  // mapsites
  public RegionButton[] btSite;


  /// <summary>
  /// Indices 0 to 3 are used for construction, price, maintenance and safety levels in
  /// UpdateRegionInfo.
  /// </summary>
  public RegionInfoElement[] info;
  public CompanyLogo compLogo;    // 1 widget
  public ShowTooltip compLogoTT;
  /// <summary>
  /// StartPosOpen and StartPosDone are swapped in ConfirmOwnSite once the local player's claim is
  /// confirmed.
  /// </summary>
  public GameObject StartPosOpen;    // 2 widgets
  public GameObject StartPosDone;    // because of parameter replacement
  /// <summary>
  /// Parameter 0 is the region name and parameter 1 the start-position waiting list.
  /// </summary>
  public Translate StartPosTrans;


  #region window data

  /// <summary>
  /// Stays null until InitWorldmap; ShowRegion refuses to run without it.
  /// </summary>
  SerializableStringDictionary<Region> map; // from industry world map assignment

  private Region creg; // currently selected region
  private MapSite csite; // currently selected site
  /// <summary>
  /// Maps region id to the selected index into both creg.sites and btSite; ShowRegion adds an entry
  /// of 0 on a region's first display.
  /// </summary>
  private Dictionary<string, int> csiteid; // index for sites for current shown region

  #endregion // window data

  public RegionWindow() : base()
  {
  }

  protected override void Start()
  {
    base.Start();

    // Created here, so Start must have run before ShowRegion or ShowRegionSite write to it.
    csiteid = new Dictionary<string, int>();
    EventDelegate.Add(btSurvey.onClick, HandleSurveyClick);
    EventDelegate.Add(btBuy.onClick, HandleBuyClick);
    EventDelegate.Add(btVisit.onClick, HandleVisitClick);
    EventDelegate.Add(btAccessRegion.onClick, HandleAccessRegionClick);
    EventDelegate.Add(btStartPos.onClick, HandleStartposClick);
    // All site buttons share one handler; HandleSiteClick tells them apart by the button's name.
    foreach (RegionButton rbt in btSite)
    {
      EventDelegate.Add(rbt.bt.onClick, HandleSiteClick);
    }
  }


  /// <summary>
  /// A network claim only sends a request and waits for ConfirmOwnSite; a local game assigns the
  /// site at once, leaves start mode and goes straight to the site's company page.
  /// </summary>
  void HandleStartposClick()
  {

    if (NetworkTools.IsNetworkGame)
    {
      Debug.Log("RegionWindow: Networkgame startpos claiming", this);
      DormeZaNetworkManager.MyPlayer.ClaimStartpos(creg.id, csiteid[creg.id]);
    }
    else
    {
      Debug.Log("RegionWindow: Standard game startpos claiming", this);

      ConfirmOwnSite(creg.id, csiteid[creg.id]);
      MCP.i.DeactivateFreegameStartmode();
      HandleVisitClick();
    }
  }

  //also called by GamePlayer when the server confirms a player's start position
  public void ConfirmOwnSite(String region, int siteid, String plname = "")
  {
    // SetStartingPosition returns the company on the site; its parent's site queues are refreshed.
    // Only these two steps run outside network games.
    Company c = GameControl.inst.SetStartingPosition(region, siteid, plname);
    MCP.i.msgc.UpdateSiteQueues(c.parent);
    if (NetworkTools.IsNetworkGame)
    {
      // The local player's confirmation is recognised only when plname equals the network player
      // name; the default empty name falls to the other-player branch.
      if (plname == NetworkTools.PlayerName)
      {
        // Redraws the region currently open, not necessarily the one passed in.
        ShowRegion(creg.id);
        StartPosOpen.SetActive(false);
        StartPosDone.SetActive(true);
        StartPosTrans.UpdateParams(new string[] { Loca.Get("region_" + region), DormeZaNetworkManager.inst.GetStartposWaitingList() });
        btStartPos.isEnabled = false;
      }
      else
      {
        //other player sent confirmation
        //update startpos status
        if (StartPosDone.activeSelf)
        {
          //only update if i have claimed my startpos already
          StartPosTrans.UpdateSingleParam(1, DormeZaNetworkManager.inst.GetStartposWaitingList());
        }
      }
      // Another player's claim in the open region changes site colours and states, so the region
      // is redrawn, but only while the window is visible.
      if (creg != null && region == creg.id)
      {
        if (IsVisible)
        {
          ShowRegion(creg.id);
        }
      }
    }
  }


  #region surveying

  /// <summary>
  /// Survey levels run 0 to 3. Below level 2 a dialog lists each remaining level with its cost from
  /// SurveyCost[level-1]; at level 2 the level-3 survey is confirmed directly.
  /// </summary>
  void HandleSurveyClick()
  {
    int sl = csite.GetSurveyLevel(GameControl.inst.game.CurrentPlayer.name);
    if (sl < 2)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(Loca.Get("msg_whichsurvey"));

      for (int i = sl + 1; i <= 3; i++)
      {
        sb.Append(Loca.Get("region_siteinfo_survey" + i)).Append(": ").AppendLine(GlobalTools.nf(csite.SurveyCost[i - 1], "N0"));
      }
      Dialog.Show(sb.ToString(), new String[] { "region_siteinfo_survey1", "region_siteinfo_survey2", "region_siteinfo_survey3" }, ConfirmSurveyExecution);
      if (sl == 1)
      {
        // At level 1 the first survey is already done, so its button is disabled while all three
        // buttons are still shown.
        Dialog.inst.buttons[0].bt.isEnabled = false;
      }
    }
    else
    {
      ConfirmSurveyExecution(2);
    }

  }

  void ConfirmSurveyExecution(int res)
  {
    // The dialog instance is shared, so the first button is re-enabled before anything else or
    // later dialogs would keep it disabled.
    Dialog.inst.buttons[0].bt.isEnabled = true;
    // A negative result is treated as cancel.
    if (res < 0)
    {
      return;
    }
    // res is zero-based: 0 means survey level 1 and SurveyCost[0].
    float SurveyCost = csite.SurveyCost[res];
    float balance = (float)GameControl.inst.game.HQ.AccountBalance;
    // Rejects the purchase if the balance after the cost would be at or below the shutdown limit,
    // e.g. balance 50000, cost 20000, limit 40000: 30000 <= 40000, so it is cancelled. Every
    // purchase path uses this test.
    if (balance - SurveyCost <= GameScenario.active.AccountBankShutdown)
    {
      Dialog.ShowSpecial("message_buycanceled_hl", Loca.Get("message_buycanceled_amount", new String[] {
                GlobalTools.nf(IndustryModel.Scenario.GameScenario.active.AccountBankShutdown, "N0"),
                GlobalTools.nf(SurveyCost, "N0")
            }), "dialogue_bank", new string[] { "caption_okay" }, null);
      return;
    }

    String msg = Loca.Get("msg_confirmsurvey", new[] { Loca.Get("region_siteinfo_survey" + (res + 1)), GlobalTools.nf(SurveyCost, "N0") });
    // The warning is added when the remaining balance is at or below the warning limit but still
    // above shutdown.
    if (balance - SurveyCost <= GameScenario.active.AccountBankWarning)
    {
      msg += "\n" + Loca.Get("message_warnlimit", new[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0") });
    }
    Dialog.ShowConfirm(msg, (int res2) =>
    {
      if (res2 == 1)
      {
        // Converts the zero-based choice back to the survey level.
        ExecuteSurvey(res + 1);
      }
    });
  }

  /// <summary>
  /// ShowRegion redraws the button colours, which depend on survey level, before the site panel is
  /// rebuilt.
  /// </summary>
  void ExecuteSurvey(int which)
  {
    GameControl.inst.game.HQ.BuySurvey(which, csite);
    ShowRegion(creg.id);
    ShowSite();
  }


  #endregion

  #region site buying

  /// <summary>
  /// Same shutdown, warning and confirm sequence as surveying, using the site's buy price and shown
  /// caption.
  /// </summary>
  void HandleBuyClick()
  {
    float buyPosition = csite.BuyPrice;
    float balance = (float)GameControl.inst.game.HQ.AccountBalance;
    if (balance - buyPosition <= GameScenario.active.AccountBankShutdown)
    {
      Dialog.ShowSpecial("message_buycanceled_hl", Loca.Get("message_buycanceled_amount", new String[] { GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"), GlobalTools.nf(buyPosition, "N0") }), "dialogue_bank", new string[] { "caption_okay" }, null);
      return;
    }
    String msg = Loca.Get("message_confirmbuyfield", new[] { capField.text, GlobalTools.nf(buyPosition, "N0") });
    if (balance - buyPosition <= GameScenario.active.AccountBankWarning)
    {
      msg += "\n" + Loca.Get("message_warnlimit", new[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0") });
    }
    Dialog.ShowConfirm(msg, (int res2) =>
    {
      if (res2 == 1)
      {
        ExecuteBuy();
      }
    });
  }

  /// <summary>
  /// Network games hand off to ExecuteBuyNetwork. Locally the buy happens at once; on an exception
  /// the error is logged, a dialog is shown and the region is not redrawn.
  /// </summary>
  void ExecuteBuy()
  {

    if (NetworkTools.IsNetworkGame)
    {
      ExecuteBuyNetwork();
      return;
    }


    Game g = GameControl.inst.game;
    try
    {
      g.HQ.BuySite(g, csite, capField.text);
      SceneManager._i.worldMap.UpdateMapAccess();
      MCP.i.msgc.UpdateSiteQueues(g.HQ);
    }
    catch (Exception x)
    {
      Debug.LogException(x);
      Dialog.Show("dialog_errorexecuting");
      return;
    }
    ShowRegion(creg.id);
  }

  /// <summary>
  /// The shutdown test is repeated with the balance at the time the confirmation is accepted.
  /// </summary>
  void ExecuteBuyNetwork()
  {
    Game g = GameControl.inst.game;

    float balance = (float)g.HQ.AccountBalance;
    float cost = csite.BuyPrice;


    if (balance - cost <= GameScenario.active.AccountBankShutdown)
    {
      Dialog.ShowSpecial("message_buycanceled_hl", Loca.Get("message_buycanceled_amount", new String[] { GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"), GlobalTools.nf(cost, "N0") }), "dialogue_bank", new string[] { "caption_okay" }, null);
      return;
    }

    g.HQ.ModifyAccountBalance(ReportGroup.specialcost, -cost); //substract immediately to prevent acquiring two sites at once
    // The server answer arrives in this callback: when confirmed, map access and site queues are
    // refreshed; when rejected, the deducted cost is booked back to the same report group. The
    // redraw uses creg as it is when the answer arrives.
    DormeZaNetworkManager.MyPlayer.BuySite(creg.id, csiteid[creg.id], (bool confirmed) =>
    {
      if (confirmed)
      {
        try
        {

          SceneManager._i.worldMap.UpdateMapAccess();
          MCP.i.msgc.UpdateSiteQueues(g.HQ);
        }
        catch (Exception x)
        {
          Debug.LogException(x);
          Dialog.Show("dialog_errorexecuting");
        }
      }
      else
      {
        //reject - Server was unable to assign the site to me - maybe already bought by other player
        g.HQ.ModifyAccountBalance(ReportGroup.specialcost, cost); //costs reimbursed
        Dialog.Show("dialog_errorexecuting");
      }
      ShowRegion(creg.id);
    });

  }


  #endregion

  #region selecte site & visit site owner page

  /// <summary>
  /// Does nothing unless the current player owns the site; otherwise it opens that company and
  /// hides the window.
  /// </summary>
  void HandleVisitClick()
  {
    if (csite.OwnedBy == GameControl.inst.game.CurrentPlayer.name)
    {
      MCP.i.SetCurrentCompany(csite.Owner, true);
      Hide();
    }
  }




  /// <summary>
  /// Button names must start with the two-digit site index, e.g. a name beginning "03" selects site
  /// 3. The old button is deselected before the stored index changes, and ShowSite selects the new
  /// one.
  /// </summary>
  void HandleSiteClick()
  {

    String nm = UIButton.current.name.Substring(0, 2);
    int siteid;
    if (int.TryParse(nm, out siteid))
    {
      btSite[csiteid[creg.id]].DoSelect(false);
      csiteid[creg.id] = siteid;
      ShowSite();
    }
    else
    {
      Debug.LogWarning("RegWin.HandleSiteClick: Couldn't convert " + nm + " to Number (" + UIButton.current.name + ")");
    }

  }


  /// <summary>
  /// Stores the index as given before the region is drawn, so ShowSite opens on that site.
  /// </summary>
  public void ShowRegionSite(String region, int siteid)
  {
    csiteid[region] = siteid;
    ShowRegion(region);
  }

  #endregion



  /// <summary>
  /// Returns at once if access is already owned. On confirmation it buys access, redraws, updates
  /// map access and reports the achievement key "region_" plus the region id.
  /// </summary>
  void HandleAccessRegionClick()
  {
    if (GameControl.inst.game.HQ.hasRegionAccess(creg.id)) return;
    float cost = creg.AccessCost;
    float balance = (float)GameControl.inst.game.HQ.AccountBalance;
    if (balance - cost <= GameScenario.active.AccountBankShutdown)
    {
      Dialog.ShowSpecial("message_buycanceled_hl", Loca.Get("message_buycanceled_amount", new String[] { GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"), GlobalTools.nf(cost, "N0") }), "dialogue_bank", new string[] { "caption_okay" }, null);
      return;
    }
    String msg = Loca.Get("message_confirmbuyregionaccess", new string[] { creg.Caption, GlobalTools.nf(cost, "N0") });
    if (balance - cost <= GameScenario.active.AccountBankWarning)
    {
      {
        msg += "\n" + Loca.Get("message_warnlimit", new[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0") });
      }
    }
    Dialog.ShowConfirm(msg, (int res2) =>
    {
      if (res2 == 1)
      {
        try
        {
          GameControl.inst.game.HQ.BuyRegionAccess(creg);
          ShowRegion(creg.id);
          SceneManager._i.worldMap.UpdateMapAccess();
          GlobalTools.achieveSomething.Invoke("region_" + creg.id);
        }
        catch (Exception x)
        {
          Debug.LogException(x);
          Dialog.Show("dialog_errorexecuting");
        }
      }
    });
  }


  /// <summary>
  /// Must be called before ShowRegion.
  /// </summary>
  public void InitWorldmap(Game g)
  {
    map = g.scenario.worldmap;
  }


  /// <summary>
  /// Change which region is currently selected among those accessed by the current player.
  /// </summary>
  /// <param name="which">Which.</param>
  public void ShowRegion(String which)
  {

    if (map == null)
    {
      Dialog.Show("RegionWin Panic: map not initialized");
      return;
    }
    if (!map.ContainsKey(which))
    {
      Dialog.Show("RegionWin Panic: Unknown Map Region " + which);
      return;
    }
    // Button index equals site index; at most as many sites as there are buttons are drawn, e.g. 7
    // sites and 5 buttons show 5 and warn about 2.
    creg = map[which];
    spField.spriteName = "regionoutline_" + creg.id;


    int nsites = Mathf.Min(creg.sites.Length, btSite.Length);
    String plname = GameControl.inst.game.CurrentPlayer.name;
    for (int i = 0; i < nsites; i++)
    {
      btSite[i].transform.localPosition = new Vector3((float)creg.sites[i].PositionX, (float)creg.sites[i].PositionY);
      btSite[i].gameObject.SetActive(true);
      // Owned sites are coloured by whether the owner is the current player and whether the owner
      // is active, unowned sites by the player's survey level.
      if (creg.sites[i].Owner != null)
      {
        btSite[i].SetColorCompany(creg.sites[i].OwnedBy == plname, creg.sites[i].Owner.active);
      }
      else
      {
        btSite[i].SetColorSurvey(creg.sites[i].GetSurveyLevel(plname));
      }
    }
    for (int i = nsites; i < btSite.Length; i++)
    {
      btSite[i].gameObject.SetActive(false);
    }
    if (nsites < creg.sites.Length)
    {
      Debug.LogWarning("RegionWin: Couldn't display " + (creg.sites.Length - nsites) + " defined Sites!");
    }
    if (!csiteid.ContainsKey(creg.id))
    {
      csiteid.Add(creg.id, 0);
    }
    UpdateRegionInfo();
    capRegion.LangKey = creg.LangKey;
    // The access offer shows only when the HQ lacks access and free-game start mode is off.
    bool hra = !GameControl.inst.game.HQ.hasRegionAccess(creg.id) && !MCP.i.FreegameStartmode;
    accessRegion.gameObject.SetActive(hra);
    if (hra)
    {
      accessRegionCost.UpdateSingleParam(0, GlobalTools.nf(creg.AccessCost, "N0"));
    }

    // Site action buttons are hidden in start mode; ShowSite shows the start-position button
    // instead.
    thisSiteButtons.SetActive(!MCP.i.FreegameStartmode);

    ShowSite();
    Show();

  }

  /// <summary>
  /// World map buttons stay disabled while this window is open; Hide turns them back on.
  /// </summary>
  public override void Show(){
    base.Show();
    SceneManager._i.worldMap.ActivateMapButtons(false);
  }



  #region Current Region Window Data  formatting

  /// <summary>
  /// Percentages compare against 100: above gives 1, below gives 3, exactly 100 gives 2, e.g. 120
  /// gives 1 and 99.5 gives 3.
  /// </summary>
  int GetRegionLevel(float value)
  {
    if (value > 100) return 1;
    if (value < 100) return 3;
    return 2;
  }

  void UpdateRegionInfo()
  {
    info[0].SetLevel(GetRegionLevel(creg.ConstructionPerc));
    info[1].SetLevel(GetRegionLevel(creg.PricePerc));
    info[2].SetLevel(GetRegionLevel(creg.MaintPerc));
    info[3].SetLevel(GetRegionLevel(creg.SafetyPerc));
  }


  #endregion

  #region Site/field section formatting

  /// <summary>
  /// Side effect: raises the player's stored survey level to surveylevel when lower, so viewing an
  /// owned site (passed at least 2) records level 2. Level 1 maps the reserve to a size word, e.g.
  /// 800000 gives large; level 2 or more shows the survey range with the commodity unit.
  /// </summary>
  String GetDisplayReserveSize(MapSite cs, int surveylevel, float actualValue)
  {
    string caption = string.Empty;
    String plname = GameControl.inst.game.CurrentPlayer.name;
    if (cs.GetSurveyLevel(plname) < surveylevel)
    {
      cs.SetSurveyLevel(plname, surveylevel);
    }
    if (surveylevel == 0)
    {
      return Loca.Get("region_siteinfo_state_nosurvey");
    }
    if (surveylevel == 1)
    {

      if (actualValue >= 9E+05f)
      {
        return Loca.Get("region_siteinfo_huge") + caption;
      }
      else if (actualValue >= 7.5E+05f)
      {
        return Loca.Get("region_siteinfo_large") + caption;
      }
      else if (actualValue >= 6E+05f)
      {
        return Loca.Get("region_siteinfo_medium") + caption;
      }
      else
      {
        return Loca.Get("region_siteinfo_small") + caption;
      }
    }
    else
    {
      return String.Format("~ {0} - {1} {2}", GlobalTools.nf(cs.SurveyMin, "N0"), GlobalTools.nf(cs.SurveyMax, "N0"), cs.commodity.UnitShort) + caption;
    }
  }
  /// <summary>
  /// Level 0 gives "?"; levels 1 and 2 give a word, e.g. 8 gives good; level 3 shows the raw value
  /// with a percent sign.
  /// </summary>
  String GetDisplayYield(int surveylevel, float actualValue)
  {
    if (surveylevel == 0) return "?";
    if (surveylevel <= 2)
    {

      if (actualValue >= 11)
      {
        return Loca.Get("region_siteinfo_yieldmax");
      }
      else if (actualValue >= 9)
      {
        return Loca.Get("region_siteinfo_yieldgreat");
      }
      else if (actualValue >= 7)
      {
        return Loca.Get("region_siteinfo_yieldgood");
      }
      else
      {
        return Loca.Get("region_siteinfo_yieldbad");
      }
    }
    else
    {
      return actualValue + " %";
    }
  }


  public void CompileSiteData(MapSite ms, FieldDescriptionData fdd)
  {
    String plname = GameControl.inst.game.CurrentPlayer.name;
    int surveylevel = ms.GetSurveyLevel(plname);
    // Ownership here means a non-empty OwnedBy, while ShowRegion tests Owner against null.
    bool isOwned = ms.OwnedBy != String.Empty;
    bool isStartpos = MCP.i.FreegameStartmode;
    StringBuilder sb = new StringBuilder();
    StringBuilder vb = new StringBuilder();
    // buy
    if (!isOwned)
    {
      // only if preset startpos mode is not active
      if (!isStartpos)
      {
        sb.AppendLine(Loca.Get("region_siteinfo_costbuy"));
        vb.AppendLine(Loca.Get("region_siteinfo_price", GlobalTools.nf(ms.BuyPrice, "N0")));

      }
      sb.AppendLine(Loca.Get("region_siteinfo_obstacles"));
      vb.AppendLine(ms.ObstacleCount.ToString());
    }

    sb.AppendLine(Loca.Get("region_siteinfo_fieldsize"));
    // Field size depends only on whether the scene name contains one of these two names.
    if (ms.Scene.Contains("desert_02") || ms.Scene.Contains("forest_01"))
    {
      vb.AppendLine(Loca.Get("region_siteinfo_sizebig"));
    }
    else
    {
      vb.AppendLine(Loca.Get("region_siteinfo_sizesmall"));
    }
    // what field contains
    if (surveylevel > 0 || isOwned)
    {
      if (isOwned)
      {
        // Owned sites are described with at least level-2 detail.
        surveylevel = Mathf.Max(2, surveylevel);
      }

      sb.AppendLine(Loca.Get("region_siteinfo_reserve"));

      vb.AppendLine(GetDisplayReserveSize(ms, surveylevel, (float)ms.InitialReserve));
    }

    if (!isOwned)
    {
      if (surveylevel > 0)
      {
        sb.AppendLine(Loca.Get("region_siteinfo_probableyield"));
        vb.AppendLine(GetDisplayYield(surveylevel, ms.InitialYield));
      }

      // further survey, positioned one row below buy-or-not-block

      fdd.descriptionField.text = sb.ToString();
      fdd.descriptionFieldData.text = vb.ToString();
      sb = new StringBuilder();
      vb = new StringBuilder();

      if (!isStartpos)
      {
        sb.AppendLine(Loca.Get("region_siteinfo_surveysavail"));
        // Empty value line keeps the values aligned with the header row.
        vb.AppendLine();

        // Lists only levels above the current one, e.g. level 1 lists levels 2 and 3 at
        // SurveyCost[1] and SurveyCost[2].
        for (int i = surveylevel + 1; i <= 3; i++)
        {
          sb.AppendLine(Loca.Get("region_siteinfo_survey" + i.ToString()));
          vb.AppendLine(GlobalTools.nf(ms.SurveyCost[i - 1], "N0"));
        }
      }
    }
    else
    {
      CompanySite CS = ms.Owner.site;
      sb.AppendLine(Loca.Get("region_siteinfo_currentyield"));
      // Yield is held as a percentage; dividing by 100 suits the P2 format, e.g. 85 shows as
      // 85.00%.
      vb.AppendLine(GlobalTools.nf(CS.yield / 100f, "P2"));
      sb.AppendLine(Loca.Get("region_siteinfo_currentprod"));
      vb.AppendLine(Loca.Get("region_siteinfo_production", GlobalTools.nf(ms.Owner.EffectiveProduction, "N0"), CS.commodity.UnitShort));

      fdd.descriptionField.text = sb.ToString();
      fdd.descriptionFieldData.text = vb.ToString();
      sb = new StringBuilder();
      vb = new StringBuilder();

      sb.AppendLine(Loca.Get("region_siteinfo_minedresource"));
      vb.Append(GlobalTools.nf(ms.Owner.site.ResourceExtracted, "N0")).Append(" ").AppendLine(ms.Owner.site.commodity.Unit);

      // depletion information for own site
      if (ms.Owner.PlayerName == plname)
      {
        //Show Depletion timer
        sb.AppendLine(Loca.Get("region_siteinfo_depletion"));

        if (IndustryModel.Scenario.GameScenario.active.DepletingReserve)
        {
          // -1 means never and 0 means reached; above 30 a timespan is shown; every other value,
          // including 1 to 30, gives the one-month text.
          double depletingDays = ms.Owner.DepletionDays;

          if (depletingDays == -1)
          {
            vb.AppendLine(Loca.Get("region_siteinfo_depletion_never"));
          }
          else if (depletingDays == 0)
          {
            vb.AppendLine(Loca.Get("region_siteinfo_depletion_reached"));
          }
          else if (depletingDays > 30)
          {
            vb.AppendLine(Loca.GetTimespan(depletingDays, true, true));
          }
          else
          {
            vb.AppendLine(Loca.Get("region_siteinfo_depletion_1month"));
          }
        }
        else
        {
          vb.AppendLine(Loca.Get("region_siteinfo_depletion_never"));
        }
      }
    }
    // The lower block holds further surveys for unowned sites (empty in start mode) or extraction
    // and depletion for owned ones.
    fdd.descriptionField2.text = sb.ToString();
    fdd.descriptionFieldData2.text = vb.ToString();
  } // CompileSiteData
  #endregion // formatting sections



  /// <summary>
  /// Takes the site from the stored index. The state key is owned, occupied or shutdown for owned
  /// sites, otherwise the survey level or nosurvey. Visit needs access and an own site, survey
  /// needs access, no owner and level below 3, and buy needs access and no owner.
  /// </summary>
  private void ShowSite()
  {
    int siteid = csiteid[creg.id];
    csite = creg.sites[siteid];

    String plname = GameControl.inst.game.CurrentPlayer.name;
    int surveylevel = csite.GetSurveyLevel(plname);
    bool isOwn = csite.OwnedBy != String.Empty;
    bool acc = GameControl.inst.game.HQ.hasRegionAccess(creg.id);

    compLogo.gameObject.SetActive(isOwn);
    String ss = "nosurvey";
    if (isOwn)
    {
      compLogo.SetLogo(csite.Owner.parent.logo);
      if (compLogoTT != null)
      {
        compLogoTT.showText = (csite.Owner.parent.name);
      }

      ss = csite.OwnedBy == plname ? "owned" : "occupied";
      if (!csite.Owner.active)
      {
        ss = "shutdown";
      }
    }
    else if (surveylevel > 0)
    {
      ss = "survey" + surveylevel;
    }
    stateField.text = Loca.Get("region_siteinfo_state_" + ss);
    // Copies the button colour, so ShowRegion must have coloured the button first.
    stateField.color = btSite[siteid].spButton.color;
    btSite[siteid].DoSelect(true);
    posanim.StartAnimation(btSite[siteid].transform.localPosition, btSite[siteid].spButton.color);
    CompileSiteData(csite, FieldData);
    Debug.Log("Loading Texture preview/" + csite.Scene.Substring(4) + " for Scene Preview");
    // The preview path is the scene name without its first four characters; Resources.Load returns
    // null when nothing is found there.
    texField.mainTexture = (Texture2D)Resources.Load("preview/" + csite.Scene.Substring(4), typeof(Texture2D));

    capField.text = csite.GetCaption(siteid);
    btStartPos.gameObject.SetActive(MCP.i.FreegameStartmode);
    btVisit.isEnabled = acc && isOwn && csite.OwnedBy == plname;
    btSurvey.isEnabled = acc && !isOwn && surveylevel < 3;
    btBuy.isEnabled = acc && !isOwn;
  }


  /// <summary>
  /// Deselects the current site button only if a region has been shown, then re-enables the world
  /// map buttons.
  /// </summary>
  public override void Hide()
  {
    base.Hide();
    if (creg != null && csiteid.ContainsKey(creg.id))
    {
      btSite[csiteid[creg.id]].DoSelect(false);
    }
    SceneManager._i.worldMap.ActivateMapButtons(true);
  }


}
