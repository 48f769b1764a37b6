/*
 * Turns a BaseEvent template into a concrete, dated occurrence and applies it. CreateFromBaseevent
 * computes the end date and picks either target regions or a single company, then calls
 * InitializeEffects to build per-event copies of the template's effects. ExecuteEvent applies
 * those copies later. Only the template id, the dates and the region list are serialized. The
 * template is looked up again through the bid setter, while the effect copies and the company are
 * excluded from serialization.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using IndustryModel.Tool;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Scenario;

namespace IndustryModel.Event
{
	[Serializable]
    public class GameEvent
    {
        /// <summary>
        /// Reading bid gives the template id, or an empty string when no template is set. Assigning
        /// it looks the id up in BaseGameData's event list, and be ends up null when the id is not
        /// found.
        /// </summary>
        public string bid
        {
            get
            {
                return be != null ? be.id : "";
            }
            set
            {
                BaseGameData.inst.eventlist.TryGetValue(value, out be);
            }
        }

        public DateTime date;
        /// <summary>
        /// This is the end of the event as a whole, and temporary effects whose duration type is
        /// unused expire on it.
        /// </summary>
        public DateTime syncend;
        /// <summary>
        /// Holds the region keys hit by a region event, and ExecuteEvent matches company sites
        /// against it.
        /// </summary>
        public List<string> actualArea;

        [NonSerialized][XmlIgnore]
        public List<AbstractEffect> actualEffect;
        [NonSerialized][XmlIgnore]
        public Company actualCompany;
        [NonSerialized][XmlIgnore]
        public BaseEvent be;

        public GameEvent()
        {
            actualArea = new List<string>();
            actualEffect = new List<AbstractEffect>();
            actualCompany = null;
        }



        /// <summary>
        /// Returns false without initializing effects when no region or company qualifies. By then,
        /// be, date and syncend have already been overwritten.
        /// </summary>
        public bool CreateFromBaseevent(BaseEvent which, DateTime _date, List<Company> possibleCompanies, EffectControl effcont)
        {
            actualArea.Clear();
            List<string> availRegions = new List<string>();

            be = which;

            date = _date;
            // For example, if the stepped duration is 3 and fact returns 7 for the duration type,
            // syncend falls 21 days after date.
            syncend = date.AddDays((double)(be.duration.GetStepped() * BaseEvent.fact(be.dType)));

            if (be.affectedArea == BaseEvent.AreaType.region)
            {
                // This count caps how many regions survive the random pick below.
                int numRegions = (int)be.affectedCount.Get();
                // The active scenario's world map keys define the available regions, and without a
                // scenario the global world region list is used.
                if (GameScenario.active != null && GameScenario.active.CurrentScenario != null)
                {
                    availRegions.AddRange(GameScenario.active.CurrentScenario.worldmap.Keys);
                }
                else
                {
                    availRegions.AddRange(GlobalTools.worldregions);
                }

                // An empty possibleArea means every available region. Otherwise only listed
                // regions that also exist in the available set are kept.
                if (be.possibleArea.Count == 0)
                {
                    actualArea.AddRange(availRegions);
                }
                else
                {
                    actualArea.AddRange(be.possibleArea.Where(item => availRegions.Contains(item)));
                }

                try
                {
                    // Drops each region that already has a temporary effect on a resource targeted
                    // by one of this event's ModifyProduction effects. The index i only advances
                    // when the current region stays, because RemoveAt shifts the next region into
                    // slot i.
                    for (int i = 0; i < actualArea.Count;)
                    {
                        string reg = actualArea[i];
                        bool hasExistingTempeffect = false;
                        foreach (AbstractEffect eff in be.effects)
                        {
                            if (eff is ModifyProduction)
                            {
                                Resource res = ((ModifyProduction)eff).which;
                                if (effcont.GetTemporaryEffects(reg, res).Length > 0)
                                {
                                    hasExistingTempeffect = true;
                                    break;
                                }
                            }
                        }

                        if (hasExistingTempeffect)
                        {
                            actualArea.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // Sorting by random keys shuffles the list before numRegions are kept. For
                    // example, 5 remaining regions with numRegions 2 leave 2 random ones, and a
                    // count of at least 5 keeps all.
                    if (numRegions < actualArea.Count)
                    {
                        actualArea = actualArea.OrderBy(x => GlobalTools.RandGen.Next()).Take(numRegions).ToList();
                    }

                    // This is checked after the pick, so a numRegions of 0 also ends here with
                    // false.
                    if (actualArea.Count == 0)
                    {
                        GlobalTools.LogWarning("GameEvent.CreateFromBase: tried to create event " + which.id + ", but no possible region found in regions " + string.Join(",", be.possibleArea.ToArray()));
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // Any exception during region selection is logged and the event is rejected
                    // rather than propagated.
                    GlobalTools.LogWarning("GameEvent.CreateFromBase: tried to create region event " + which.id + ", but got exception " + e.Message + "\n" + e.StackTrace);
                    return false;
                }
            }
            else if (be.affectedArea == BaseEvent.AreaType.field)
            {
                // A candidate must be a non-main company with a site, in a listed region (or
                // anywhere when possibleArea is empty). It must have no temporary effect on a
                // targeted resource and must not be depleted. For high-impact events, its parent
                // also needs at least three children.
                List<Company> pComp = new List<Company>();

                foreach (Company c in possibleCompanies)
                {
                    if (!(c is MainCompany) && c.site != null)
                    {
                        if (be.possibleArea.Contains(c.site.Region) || be.possibleArea.Count <= 0)
                        {
                            bool hasExistingTempeffect = false;
                            foreach (AbstractEffect eff in be.effects)
                            {
                                if (eff is ModifyProduction)
                                {
                                    Resource res = ((ModifyProduction)eff).which;
                                    if (c.GetTemporaryEffects(res).Length > 0)
                                    {
                                        hasExistingTempeffect = true;
                                        break;
                                    }
                                }
                            }

                            if (!hasExistingTempeffect)
                            {
                                if ((!be.highimpact || c.parent.children.Count >= 3) && (!c.IsDepleted))
                                {
                                    pComp.Add(c);
                                }
                            }
                        }
                    }
                }

                if (pComp.Count == 0)
                {
                    GlobalTools.LogWarning("GameEvent.CreateFromBase: tried to create event " + which.id + ", but no company found in regions " + string.Join(",", be.possibleArea.ToArray()));
                    return false;
                }

                // One candidate is chosen uniformly, since Next(n) returns 0 to n-1.
                actualCompany = pComp[GlobalTools.RandGen.Next(pComp.Count)];
            }

            // Area types other than region and field, such as global, skip both selections and
            // keep no area or company.
            InitializeEffects();

            return true;
        }

        /// <summary>
        /// Rebuilds actualEffect from the template by instantiating and preparing each effect.
        /// Temporary ones get the event caption as origin and an expiration, either syncend or date
        /// plus their own stepped duration. An effect that throws is logged and left out, so
        /// actualEffect can be shorter than be.effects.
        /// </summary>
        public void InitializeEffects()
        {
            actualEffect.Clear();
            foreach (AbstractEffect ae in be.effects)
            {
                try
                {
                    AbstractEffect ae2 = ae.Instantiate();
                    ae2.Prepare();
                    if (ae2 is TemporaryEffect)
                    {
                        TemporaryEffect te = (ae2 as TemporaryEffect);
                        te.origin = be.caption;
                        if (te.dType == BaseEvent.DurationType.unused)
                        {
                            te.expiration = syncend;
                        }
                        else
                        {
                            te.expiration = date.AddDays((double)(te.ownDuration.GetStepped() * BaseEvent.fact(te.dType)));
                        }
                    }
                    actualEffect.Add(ae2);
                }
                catch (Exception e)
                {
                    GlobalTools.LogError("Failed preparing AbstractEffect " + ae.GetType() + ", Error " + e.Message);
                }
            }
        }

        /// <summary>
        /// Field events apply every effect to the chosen company, temporary ones included, and stop
        /// there. Otherwise, companies in the chosen regions (or all companies in global mode) get
        /// only their company-specific permanent effects in this loop. The temporary effects go to
        /// the game's effect control in a single call at the end.
        /// </summary>
        public void ExecuteEvent(Game g)
        {
            if (be.affectedArea == BaseEvent.AreaType.field)
            {
                ApplyToCompany(actualCompany);
                return;
            }

            bool globalMode = be.affectedArea == BaseEvent.AreaType.global;

            List<MainCompany> affectedMainCompanies = new List<MainCompany>();
            foreach (Company com in g.companies)
            {
                if (globalMode || (com.site != null && !String.IsNullOrEmpty(com.site.Region) && actualArea.Contains(com.site.Region)))
                {
                    ApplyToCompany(com, false);
                }

                // Parents are collected for every company, not only affected ones, so each
                // distinct parent receives the industry-wide permanent effects once.
                if (!affectedMainCompanies.Contains(com.parent))
                {
                    affectedMainCompanies.Add(com.parent);
                }
            }
            foreach (MainCompany com in affectedMainCompanies)
            {
                ApplyToMainCompany(com);
            }

            g.effect.AddTemporaryEffects(this);
        }

        /// <summary>
        /// Permanent effects apply here only when company specific. Each temporary effect is cloned
        /// so every company holds its own copy with its own state.
        /// </summary>
        private void ApplyToCompany(Company c, bool applyTempEffects = true)
        {
            foreach (AbstractEffect ae in actualEffect)
            {
                if (ae is PermanentEffect)
                {
                    PermanentEffect pe = ae as PermanentEffect;
                    if (pe.CompanySpecific)
                    {
                        pe.Apply(c);
                    }
                }
                else if (ae is TemporaryEffect)
                {
                    if (applyTempEffects)
                    {
                        TemporaryEffect te = (ae as TemporaryEffect).Clone();
                        c.AddTemporaryEffect(te);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only the permanent effects that are not company specific, and ignores temporary
        /// effects.
        /// </summary>
        private void ApplyToMainCompany(MainCompany c)
        {
            foreach (AbstractEffect ae in actualEffect)
            {
                if (ae is PermanentEffect)
                {
                    PermanentEffect pe = ae as PermanentEffect;
                    if (!pe.CompanySpecific)
                    {
                        pe.Apply(c);
                    }
                }
            }
        }

        public override string ToString()
        {
            return string.Format("[GameEvent ({0}): {1} Area {2}]", bid, date, string.Join(",", actualArea.ToArray()));
        }
    }
}
