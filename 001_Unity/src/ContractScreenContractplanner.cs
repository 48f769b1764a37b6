/*
 * Shows the unexpired contracts of every sibling company in the current company's region as bars
 * on stacked lanes, with a week-by-week storage forecast beneath them. RenewCalculation releases
 * both pools, zeroes the lanes, lays out the bars and runs the forecast. UpdateData instead moves
 * the existing bars and reruns the forecast on the existing week markers. lanepos holds the first
 * free pixel x of each lane, and AddContract is a previewed extra contract that counts in the
 * forecast.
 */
using IndustryModel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IndustryModel.Tool;
using IndustryModel;

public class ContractScreenContractplanner : MonoBehaviour
{
  /// <summary>
  /// At least seven lanes exist after a rebuild; each further lane adds 18 pixels, and the forecast
  /// stops at 36 week markers.
  /// </summary>
  const int BASELANECOUNT = 7;
  const int BASEGROWBARY = 19;
  const int LANEHEIGHT = 18;
  const int MAXWEEKCOUNT = 36;
  const int SINGLEDAYWIDTH = 3;
  Company _cc;
  List<ContractPlannerEntry> ceVisible = new List<ContractPlannerEntry>();
  List<ContractPlannerWeek> weekVisible = new List<ContractPlannerWeek>();
  List<int> lanepos = new List<int>();
  public GOPool weekEntry, contractEntry;
  public Transform growBar;
  public UIPanel scrollPanel;
  public Vector2 baseScrollValues = new Vector2(-50, 450);
  /// <summary>
  /// Not returned by FetchContracts; passing null to RenewCalculation clears it.
  /// </summary>
  Contract AddContract;
  public SortContracts sortMethod;
  public Company cc
  {
    private get {return _cc;}
    set { SetCompany(value); }
  }
  void SetCompany(Company newcomp)
  {
    _cc = newcomp;
    // A main company is stored but triggers no rebuild, so the previous display stays.
    if (_cc is MainCompany)
    {
      
      return;
    }
    RenewCalculation(null);
  }
  List<Contract> FetchContracts()
  {
    if (cc == null || cc.site == null)
    {
      Debug.LogWarning("Failed to fetch contracts, cc is " + cc + ", possible cc.site is null");
      return new List<Contract>();
    }
    string region = (cc.site as Site).Region;
    List<Contract> contracts = new List<Contract>();
    DateTime ctime = TimeController.inst.CurrentTime;
    foreach (Company c in cc.parent.children)
    {
      if (c.site != null && (c.site as Site).Region == region)
        contracts.AddRange(c.contracts.Where(s=>s.End > ctime));
    }
    if (sortMethod != null)
      contracts.Sort(new Comparison<Contract>((Contract c1,Contract c2)=>{return sortMethod(c1,c2).CompareTo(0);}));
    return contracts;
  }
  /// <summary>
  /// Takes the lane that is freed earliest, the first one on ties, unless that lane is busy past
  /// maxpos, the new bar's start x; in that case a new lane is appended. With lanepos [40, 25, 60],
  /// maxpos 30 picks lane 1, while maxpos 20 adds lane 3.
  /// </summary>
  int LowestLane(int maxpos)
  {
    int lowest = 0;
    for (int i = 1; i < lanepos.Count; ++i)
    {
      if (lanepos[i] < lanepos[lowest])
        lowest = i;
    }
    if (lanepos[lowest] > maxpos)
    {
      lowest = lanepos.Count;
      lanepos.Add(0);
    }
    return lowest;
  }
  /// <summary>
  /// Any expiring bar triggers a full rebuild that keeps the previewed contract.
  /// </summary>
  void OnExpireContract(ContractPlannerEntry which)
  {
    RenewCalculation(AddContract);
  }
  /// <summary>
  /// Nine lanes give an offset of 36: grow bar y 55, clip centre -32, clip height 414.
  /// </summary>
  void AdaptHeight()
  {
    int lc = (lanepos.Count - BASELANECOUNT);
    int offset = lc * LANEHEIGHT;
    Vector3 lp = growBar.localPosition;
    lp.y = BASEGROWBARY + offset;
    growBar.localPosition = lp;
    Vector4 clip = scrollPanel.baseClipRegion;
    clip.y = baseScrollValues.x + (offset / 2f);
    clip.w = baseScrollValues.y - offset;
    scrollPanel.baseClipRegion = clip;
  }
  void DisplayContracts(List<Contract> clist)
  {
    ceVisible.Clear();
    GameObject[] gcs = contractEntry.GetElements(clist.Count);
    for (int i = 0 ; i < gcs.Length ; ++i)
    {
      int lane;
      ContractPlannerEntry cpe = gcs[i].GetComponent<ContractPlannerEntry>();
      // The lane is chosen from the start x before SetContract positions the bar.
      lane = LowestLane(ContractPlannerEntry.GetPosFromContract(clist[i]));
      cpe.SetContract(clist[i],lane);
      cpe.OnExpire = OnExpireContract;
      // The lane is taken up to the contract's right edge, which already counts its start.
      lanepos[lane] = cpe.RightEdge;
      ceVisible.Add(cpe);
    }
    if (AddContract != null)
    {
      ContractPlannerEntry cpe = contractEntry.GetSingleElement().GetComponent<ContractPlannerEntry>();
      // Lane -1 puts the preview 16 pixels above lane 0, outside lanepos.
      cpe.SetContract(AddContract, -1);
      cpe.OnExpire = OnExpireContract;
      ceVisible.Add(cpe);
    }
    // Used lanes hold at least 10 from RightEdge, so only trailing unused lanes are trimmed, and
    // never below seven.
    while  (lanepos[lanepos.Count-1] == 0 && lanepos.Count > BASELANECOUNT)
    {
      lanepos.RemoveAt(lanepos.Count -1);
    }
    AdaptHeight();
  }
  /// <summary>
  /// Storage is first advanced to the next midnight by the rest of today's net flow, and time moves
  /// just past midnight so that IsActive checks fall inside each day. At 18:00 todFactor is 0.75,
  /// and storage 100, daily 20 and ContractSum 30 give 97.5. Each marker records its week's
  /// starting storage. Then each of seven days adds production and subtracts every active
  /// contract's DailyAmount, clamped to 0..storageMax.
  /// </summary>
  void DisplayWeeks(List<Contract> clist)
  {
    DateTime time = TimeController.inst.CurrentTime;
    double todFactor = time.TimeOfDay.TotalDays;
    double daily = cc.RegionProduction;
    double storageMax = cc.CommodityStorageMax;
    double storage = cc.CommodityStorage;
    storage = Math.Min(Math.Max(0, storage + ((daily - cc.ContractSum) * (1 - todFactor))), storageMax);
    time = time.AddDays(1 - todFactor + 0.0001);

    weekVisible.Clear();
    if (storage == 0)
    {
      GameObject go = weekEntry.GetSingleElement();
      ContractPlannerWeek cw =  go.GetComponent<ContractPlannerWeek>();
      cw.SetWeekStatus(time, (float)0);
      cw.line.topAnchor.absolute = 0;
      cw.line.topAnchor.target = transform;

      weekVisible.Add(cw);
      return;
    }
    double addBonus;
    DateTime maxtime;
    if (clist.Count > 0)
      maxtime = clist.Max(x=>x.End);
    else
      maxtime = time.AddDays(-1);

    while (weekVisible.Count < MAXWEEKCOUNT)
    {
      GameObject go = weekEntry.GetSingleElement();
      ContractPlannerWeek cw =  go.GetComponent<ContractPlannerWeek>();
      cw.SetWeekStatus(time, (float)(storage/storageMax));
      cw.line.topAnchor.absolute = 0;
      cw.line.topAnchor.target = transform;

      weekVisible.Add(cw);
      
      // The break comes after adding, so the last marker shows the week in which storage ran out
      // or the first week past the last contract end.
      if (storage == 0)
        break;
      if (time > maxtime)
        break;
      //process after data submission, we are displaying our FUTURE
      for (int i = 0 ; i < 7 ; ++i)
      {
        addBonus = 0;
        if (storage > 0)
        {
          foreach (Contract c in clist)
          {
            if (c.IsActive(time))
              addBonus += c.DailyAmount;
          }
          storage = Math.Min(Math.Max(0,storage + (daily - addBonus)),storageMax);
        }
        time = time.AddDays(1);
      }
    }
    
  }
  public void HighlightContract(Contract which)
  {
    foreach (ContractPlannerEntry ce in ceVisible)
    {
      ce.Highlight(ce.cc == which);
    }
  }
  /// <summary>
  /// Runs the same forecast as DisplayWeeks but reuses the existing markers in order. Markers after
  /// the one where the forecast stops are released. If every marker was used while the forecast
  /// would go on, everything is rebuilt through DisplayWeeks.
  /// </summary>
  void UpdateWeeks(List<Contract> clist)
  {
    DateTime time = TimeController.inst.CurrentTime;
    double todFactor = time.TimeOfDay.TotalDays;
    double daily = cc.RegionProduction;
    double storageMax = cc.CommodityStorageMax;
    double storage = cc.CommodityStorage;
    storage = Math.Min(Math.Max(0, storage + ((daily - cc.ContractSum) * (1 - todFactor))), storageMax);
    time = time.AddDays(1 - todFactor + 0.0001);
    
    ContractPlannerWeek cpw;
    if (storage == 0)
    {

      if (weekVisible.Count == 0)
      {
        GameObject go = weekEntry.GetSingleElement();
        cpw =  go.GetComponent<ContractPlannerWeek>();
        weekVisible.Add(cpw);
      }
      else
      {
        cpw = weekVisible[0];
        for (int w = weekVisible.Count - 1 ; w >= 1 ; --w)
        {
          weekEntry.DeactivateSingleElement(weekVisible[w].gameObject);
          weekVisible.RemoveAt(w);
        }
      }
      cpw.SetWeekStatus(time, (float)0);
      return;
    }
    double addBonus;
    DateTime maxtime;
    if (clist.Count > 0)
      maxtime = clist.Max(x=>x.End);
    else
      maxtime = time.AddDays(-1);
    int i = 0;
    for (; i < weekVisible.Count; ++i)
    {
      cpw = weekVisible[i];
      cpw.SetWeekStatus(time, (float)(storage / storageMax));
      if (storage == 0)
        break;
      if (time > maxtime)
        break;
      for (int k = 0 ; k < 7 ; ++k)
      {
        addBonus = 0;
        
        if (storage > 0)
        {
          foreach (Contract c in clist)
          {
            if (c.IsActive(time))
              addBonus += c.DailyAmount;
          }
          storage = Math.Min(Math.Max(0,storage + (daily - addBonus)),storageMax);
        }
        time = time.AddDays(1);
      }
    }
    // The loop broke at marker i, which stays; only later markers are released.
    if (i < weekVisible.Count)
    {
      for (int k = weekVisible.Count-1; k > i; --k)
      {
        weekEntry.DeactivateSingleElement(weekVisible[k].gameObject);
        weekVisible.RemoveAt(k);
      }
    }
    else if (time < maxtime && storage > 0 && weekVisible.Count < MAXWEEKCOUNT)//check if more weeks are waited for
    {
      weekEntry.DeactivateAll();
      DisplayWeeks(clist);
    }
  }
  public void JustRenewCalculation()
  {
    if (cc == null || cc.site == null)
      return;
    RenewCalculation(AddContract);

  }
  /// <summary>
  /// Order matters: pools are released before entries are handed out again, and lanes are zeroed,
  /// with seven zeros on the first call. The preview is appended only after DisplayContracts, so it
  /// gets no lane yet still counts in the forecast.
  /// </summary>
  public void RenewCalculation(Contract addco)
  {
    AddContract = addco;
    weekEntry.DeactivateAll();
    contractEntry.DeactivateAll();
    if (lanepos.Count < BASELANECOUNT)
    {
      for (int i = 0 ; i < BASELANECOUNT ; ++i)
        lanepos.Add(0);

    }
    else
    {
      for (int i = 0 ; i < lanepos.Count ; ++i)
        lanepos[i] = 0;
    }
    List<Contract> activeContracts = FetchContracts();
    DisplayContracts(activeContracts);
    if (AddContract != null)
      activeContracts.Add(AddContract);
    
    DisplayWeeks(activeContracts);
  }

  /// <summary>
  /// Moves the existing bars, where an ended one fires OnExpire, and updates the week markers in
  /// place rather than rebuilding them.
  /// </summary>
  internal void UpdateData()
  {
    if (cc is MainCompany)
      return;
    for (int i = 0; i < ceVisible.Count; ++i)
    {
      ceVisible[i].UpdateSizeAndPosition();
    }
    List<Contract> activeContracts = FetchContracts();
    if (AddContract != null)
      activeContracts.Add(AddContract);
    UpdateWeeks(activeContracts);
  }

  Camera ttcam;
  /// <summary>
  /// Entering hooks mouse movement to refresh the tooltip; leaving unhooks it and hides the
  /// tooltip.
  /// </summary>
  public void OnTooltip(bool enter)
  {
    if (enter)
    {
      ttcam = NGUITools.FindCameraForLayer(gameObject.layer);
      UICamera.onMouseMove = OnMouseMove;
      UpdateTooltip();
    }
    else
    {
      UICamera.onMouseMove = null;
      UICraftyTooltip.HideTooltip();
    }

  }
  public void OnMouseMove(Vector2 delta)
  {
    UpdateTooltip();
  }
  /// <summary>
  /// Maps the mouse to local x; x / 3 gives days from now, and days / 7 gives the week marker
  /// index. At x 45 that is 15 days ahead and marker 2, and the storage line is added only if that
  /// marker exists.
  /// </summary>
  void UpdateTooltip()
  {
    Vector2 mousepos = Input.mousePosition;
    Vector3 worldhit = ttcam.ScreenToWorldPoint(mousepos);
    Vector3 localhit = transform.worldToLocalMatrix.MultiplyPoint3x4(worldhit);
    DateTime day = TimeController.inst.CurrentTime.AddDays(localhit.x / SINGLEDAYWIDTH);
    List<Contract> activeContracts = FetchContracts();
    int activec = activeContracts.Count(x=>x.IsActive(day));
    int week = Mathf.FloorToInt(localhit.x / SINGLEDAYWIDTH / 7);
    string s = Loca.Get("contractplanner_tooltip", GlobalTools.dtf(day, Loca.Get("dateformat")), activec.ToString());
    if (weekVisible.Count > week)
    {
      float st = weekVisible[week].storage.Value;
      s += "\n" + Loca.Get("contractplanner_tooltipstorage", GlobalTools.nf(st, "0%"));
    }
    UICraftyTooltip.ShowSimpleText(s);

  }
  public delegate int SortContracts(Contract c1 , Contract c2);
}
