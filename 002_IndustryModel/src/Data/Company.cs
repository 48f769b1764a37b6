/*
 * Models one player's company in an extraction economy. It holds units, contracts, commodity
 * storage, monthly reports, opinions and messages, and moves them forward in time. A company is
 * either a MainCompany or a child registered under one through parent. A child forwards its
 * balance, opinions, bank watch, game-over checks and report sums to its parent, and keeps its
 * region's storage and daily sale and contract counters there. After deserialization, OnLoaded
 * (which runs OnDataLoaded and InitGlobals) must come before AdvanceTime. Each tick, AdvanceTime
 * books unit costs, adds production to storage, updates units, rolls safety and black-market
 * events, serves contracts and checks targets, game over and the bank. Player actions go through
 * ModifyAccountBalance, so the current report and bank watch stay in step, and OnDataUpdate or
 * OnContractUpdate tell listeners about changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IndustryModel.Event;
using IndustryModel.Unit;
using IndustryModel.Report;
using IndustryModel.Scenario;
using IndustryModel.Setup;
using IndustryModel.Tool;
using System.Xml.Serialization;

namespace IndustryModel.Data
{
    [Serializable()]
    [XmlInclude(typeof(MainCompany))]
    public class Company
    {
        #region savevars
        /// <summary>
        /// Display name: replaced by a random name on a fresh non-network scenario start, otherwise
        /// passed through Loca.Get in OnLoaded.
        /// </summary>
        public string name;
        public Logo logo;
        [XmlIgnore]
        public Player owner;
        protected string ownername;
        public bool active;
        public bool loading;
        [XmlIgnore]
        public MainCompany parent;
        public List<Contract> contracts;
        /// <summary>
        /// Keys of one-off events already issued. IssueUniqueEvent checks this list, so each key
        /// fires once per company, and the list is saved with the company.
        /// </summary>
        public List<string> eventsdone;
        public List<FinancialReport> reports;
        public List<SingleUnit> units;
        public List<Target> targets;
        public List<TemporaryEffect> tempeffects;
        public MessageQueue messages;
        /// <summary>
        /// Escalation stage kept by CheckBankWatch: 0 no watch, 1 grace week, 2 to 4 successive
        /// warnings, 5 shutdown.
        /// </summary>
        public int bankWatchLevel;
        /// <summary>
        /// Time at which CheckBankWatch moves to the next warning level; each level sets it anew.
        /// </summary>
        public DateTime bankWatchTimeout;
        public DateTime lastCommoditySoldReset;
        /// <summary>
        /// This company's own copy of its map site, made by AssignMapSite. Reserve, yield, region,
        /// commodity and obstacles are read and changed through it.
        /// </summary>
        public CompanySite site;

        //data backup for NetworkGame
        [XmlIgnore]
        protected double _storage;
        #endregion

        /// <summary>
        /// True while a storage-full message may still be posted. AdvanceTime clears it after
        /// posting msg_storagefull, and the CommodityStorage setter sets it again after posting
        /// msg_storageavail, so the two messages alternate instead of repeating every tick.
        /// </summary>
        [XmlIgnore]
        protected bool _generateStorageFullMessage;

        #region globals
        /// <summary>
        /// Unit market from the game, fetched in InitGlobals. Used-unit purchases remove from it
        /// and sold machines go back to it.
        /// </summary>
        [XmlIgnore]
        protected UnitMarket um;
        /// <summary>
        /// Market of this site's commodity. Black-market offers take their price from it.
        /// </summary>
        [XmlIgnore]
        protected Market market;
        #endregion
        #region safety
        /// <summary>
        /// Percentage range of stored commodity a black-market offer may ask for, drawn through
        /// GetStepped in CreateBlackMarketEvent.
        /// </summary>
        [XmlIgnore]
        protected Range BlackMarketAmount = new Range(40, 80, 5);
        /// <summary>
        /// Not serialized: OnLoaded sets it again, and HandleSafety rolls once ctime has passed it.
        /// </summary>
        [XmlIgnore]
        protected DateTime nextSafetyRoll;
        /// <summary>
        /// Used as months for the quiet period after scenario start in OnLoaded, and as days
        /// between rolls in CalcNextSafetyRoll.
        /// </summary>
        protected const int SafetyInterval = 3;
        protected const float BlackMarketChance = 0.01f; //maths (P0): default: p=0.01 per event and rollpoint -> p=63.33% per 7 days, p=94.17% per 30 days
        protected const float BlackMarketInterval = 1;
        /// <summary>
        /// Offers only appear when storage is at least this share of capacity, e.g. 2,500 with a
        /// capacity of 10,000.
        /// </summary>
        protected const float BlackMarketStorageMin = 0.25f;
        /// <summary>
        /// Fine factor on the offer price when an accepted deal is caught: a 100,000 deal costs a
        /// fine of 125,000.
        /// </summary>
        protected const float BlackMarketFineAmount = 1.25f;
        /// <summary>
        /// Government opinion gain when a declined offer turns out to have been a test.
        /// </summary>
        protected const float BlackMarketTestOpinionChange = 0.5f;
        /// <summary>
        /// Government opinion change, applied on every accepted deal, before the chance of being
        /// caught is rolled.
        /// </summary>
        protected const float BlackMarketAcceptOpinionChange = -1.5f;
        #endregion
        #region amounts
        /// <summary>
        /// Armed in OnLoaded only while reserve remains. HandleDepletion clears it after sending
        /// the depleted message once.
        /// </summary>
        [XmlIgnore]
        protected bool _generateDepletedMessage;
        /// <summary>
        /// Next time HandleBlackMarket may roll for an offer; always 17:00 of the following day.
        /// </summary>
        [XmlIgnore]
        protected DateTime nextBlackMarketRoll;
        /// <summary>
        /// Next free unit ID. OnDataLoaded lifts it above every loaded ID and InsertUnit hands it
        /// out.
        /// </summary>
        protected int NextUnitID;
        [XmlIgnore]
        private float[] MsgThres = new float[] { -10, -5, 0, 5, 10 };
        #endregion
        #region contract
        /// <summary>
        /// Midnight of the next day, when HandleContracts delivers again.
        /// </summary>
        [XmlIgnore]
        protected DateTime nextContractDelivery;
        #endregion
        #region reporting
        /// <summary>
        /// Report of the current month. CurrentReportAdd books costs and income of the running tick
        /// here, and AddMonthlyReport replaces it when the month changes.
        /// </summary>
        [XmlIgnore]
        protected FinancialReport crep;
        #endregion
        #region gameend

        /// <summary>
        /// Global news queue from the game, used for news items other players can see.
        /// </summary>
        [XmlIgnore]
        protected MessageQueue globmsg;
        public delegate void gameovercall(GameOverInfo info);
        /// <summary>
        /// Set by RaiseGameover. Afterwards AdvanceTime, selling, buying and destroying return
        /// early.
        /// </summary>
        [XmlIgnore]
        protected bool gameover;
        public event gameovercall OnGameover;
        #endregion

        /// <summary>
        /// Reads the live owner's name when bound, so a rebound owner wins over the saved
        /// ownername.
        /// </summary>
        public string PlayerName
        {
            get
            {
                if (owner != null)
                {
                    return owner.name;
                }
                else
                {
                    return ownername;
                }
            }
            set { ownername = value; }
        }
        public bool IsHuman 
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Commodity sold on the market today, kept on the parent per region, so all children in
        /// one region share one counter. Without a parent, site or region it reads 0 and writes are
        /// dropped.
        /// </summary>
        public double dailySoldCommodity
        {
            get
            {
                if (parent != null && site != null && !string.IsNullOrEmpty(site.Region))
                {
                    return (parent.GetRegionSold(site.Region));
                } else
                {
                    return 0;
                }
            }
            set
            {
                if (parent != null && site != null && !string.IsNullOrEmpty(site.Region))
                {
                    parent.SetRegionSold(site.Region, value);
                }
            }
        }
       /// <summary>
       /// Contract deliveries made today, kept on the parent per region like dailySoldCommodity.
       /// MaximumLogCapacity subtracts both counters.
       /// </summary>
       public double dailyContractsServed
        {
            get
            {
                if (parent != null && site != null && !string.IsNullOrEmpty(site.Region))
                {
                    return (parent.GetRegionContract(site.Region));
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (parent != null && site != null && !string.IsNullOrEmpty(site.Region))
                {
                    parent.SetRegionContract(site.Region, value);
                }
            }
        }
        /// <summary>
        /// When true and a parent and site exist, CommodityStorage reads and writes the parent's
        /// per-region store instead of _storage.
        /// </summary>
        protected bool regionStorageActive = true;
        public float AverageSalary { get; set; }
        /// <summary>
        /// Salary scaled by OpinionEffectSalary. That factor is fixed at 1 here, so this equals
        /// AverageSalary; the setter writes the unscaled AverageSalary.
        /// </summary>
        [XmlIgnore]
        public float AverageEffectiveSalary
        {
            get
            {
                var s = this.OpinionEffectSalary;
                return AverageSalary * s;
            }
            set { AverageSalary = value; }
        }
        /// <summary>
        /// One balance per owner: a child reads and writes its parent's balance, so a purchase by a
        /// child is paid by the main company.
        /// </summary>
        public double AccountBalance
        {
            get
            {
                if (this is MainCompany || parent == null)
                {
                    return _balance;
                }
                else
                {
                    return parent.AccountBalance;
                }
            }
            set
            {
                if (this is MainCompany || parent == null)
                {
                    _balance = value;
                }
                else
                {
                    parent.AccountBalance = value;
                }
            }
        }
        /// <summary>
        /// Highest depletion warning already sent (0 to 3). HandleDepletion only raises it, so each
        /// threshold is announced once per site.
        /// </summary>
        public int DepletionWarningLevel = 0;
        protected double _balance;
        /// <summary>
        /// While true, the CommodityStorage setter stores values without checks. OnLoaded clears
        /// it, so capacity limits apply from then on.
        /// </summary>
        protected bool ignoreUnits = true;

        /// <summary>
        /// Sum of DailyAmount over active contracts. RecalcContractSum rebuilds it when contracts
        /// change and at each delivery day.
        /// </summary>
        [XmlIgnore]
        protected float contractSum; //for contractbuilders spent but not yet paid credits
        /// <summary>
        /// Game time of the last update, set in InitGlobals and in each AdvanceTime. It stamps
        /// messages and anchors every scheduled roll.
        /// </summary>
        [XmlIgnore]
        public DateTime ctime;
        /// <summary>
        /// Offer waiting for an answer. GiveBlackMarketResponse reads its detaildata and clears it,
        /// and throws when no offer is waiting.
        /// </summary>
        protected Message blackMarket;
        /// <summary>
        /// True only with an active scenario that depletes reserves, a site producing the game's
        /// main commodity, and a reserve at or below 0.
        /// </summary>
        public virtual bool IsDepleted
        {
            get
            {
                return (GameScenario.active != null && GameScenario.active.DepletingReserve && site != null && site.CommodityID == GameControl.inst.game.MainCommID && site.CurrentReserve <= 0);
            }
        }
        /// <summary>
        /// maxiumum Storage, sums up ResourceStorage of all units
        /// </summary>
        public virtual float CommodityStorageMax
        {
            get
            {
                return GetSum(Resource.storage);
            }
        }
        /// <summary>
        /// Spare Commodity Storage
        /// </summary>
        public virtual double CommodityStorage
        {
            get
            {
                // Reads the region's shared amount when region storage applies, otherwise the
                // local _storage.
                if (parent != null && site != null && regionStorageActive)
                {
                    return parent.GetRegionStorage(site.Region, site.CommodityID);
                } else
                {
                    return _storage;
                }
            }
            set
            {
                // With region storage, the local value is first refreshed from the parent, since
                // siblings in the region may have changed it. The checks below then work on the
                // shared amount.
                if (parent != null && site != null && regionStorageActive)
                {
                    //load Current Amount from Company
                    _storage = parent.GetRegionStorage(site.Region, site.CommodityID);
                }
                bool storex = false;
                // Before OnLoaded (units null or ignoreUnits set) any value is stored as given,
                // which lets the constructor and deserialization set amounts freely.
                if (units == null || ignoreUnits) //loading, just set it
                {
                    _storage = value;
                }
                else
                {
                    float max = CommodityStorageMax;
                    // Over capacity, storage below max is filled only up to max, and storage
                    // already above max may only fall. With max 1,000 and 1,200 stored, setting
                    // 1,150 keeps 1,150 and setting 1,300 keeps 1,200. Either way the set is
                    // marked as full.
                    if (value > max)
                    {
                        if (_storage < max)
                        {
                            _storage = max; //only fill level, rest is cutoff
                        } else if (value < _storage) //less sold than extracted
                        {
                            _storage = value;
                        }
                        storex = true;
                    }
                    else
                    {
                        // okay no problem
                        _storage = value;
                        if (!_generateStorageFullMessage)
                        {
                            // Back within capacity: post the storage-available message once and
                            // arm the storage-full message again.
                            messages.AddMessage(ctime, 3, "msg_storageavail", Message.Area.storage);
                            _generateStorageFullMessage = true;
                        }
                    }
                }
                // The result is written back to the region store before the full signal is raised,
                // so the clamped amount persists even though the caller gets an exception. On the
                // non-region path the full mark raises nothing.
                if (parent != null && site != null && regionStorageActive)
                {
                    //store back changed storage
                    parent.SetRegionStorage(site.Region, site.CommodityID, _storage);
                    if (storex)
                    {
                        // Callers recognise this by its message text: AdvanceTime turns it into a
                        // storage-full message and SellCommodity ignores it.
                        throw new Exception("storagefull");
                    }
                }
            }
        }
        /// <summary>
        /// Amount actually stored from production since the last GetExtractedAmount, added in
        /// AdvanceTime.
        /// </summary>
        double ExtractedAmount = 0; //how much has been extracted upto controller update
        
        /// <summary>
        /// Returns the amount gathered since the last call and zeroes it, so each amount is handed
        /// out once; an immediate second call returns 0.
        /// </summary>
        public double GetExtractedAmount()
        {//call from controller and resets value
            double ret = ExtractedAmount;
            ExtractedAmount = 0;
            return ret;
        }
        /// <summary>
        /// Raw Value of Storage, use only when Company is null!
        /// </summary>
        /// <param name="val">value to set</param>
        public void forceCommodityStorage(float val)
        {
            // Writes the raw value without clamping, messages or the storagefull exception. With
            // region storage the value goes only to the parent's region store and _storage is left
            // as it was.
            if (parent != null && site != null && regionStorageActive)
            {
                //store back changed storage
                parent.SetRegionStorage(site.Region, site.CommodityID, val);
            } else
            {
                _storage = val;
            }
        }
        /// <summary>
        /// returns percent of Maintenance coverage
        /// </summary>
        public float MaintenanceCoverage
        {
            get
            {
                // Needed maintenance is the negated net Maint of every unit not in delivery,
                // whether operational or not. Supply is the positive maint output of operational
                // units. Needs of -40 and a supply of 30 give 0.75; with no need at all the
                // coverage is 1.
                float max = GetMaintSum(Resource.maint, true, true, true) * -1;
                float cur = GetSum(Resource.maint, true, false);
                if (max == 0)
                {
                    return 1;
                } else
                {
                    return cur / max;
                }
            }
        }
        /// <summary>
        /// returns coverage of safety needs by all units
        /// 100% is safe, more is safer, less is more dangerous (but doesn't go above 95% risk)
        /// </summary>
        public float SafetyCoverage
        {
            get
            {
                // Only operational units count on both sides. Usage of -20 and production of 15
                // give 0.75, which HandleSafety treats as below its 0.95 level.
                float max = GetSum(Resource.safety, false, true)*-1;
                float cur = GetSum(Resource.safety, true, false);
                if (max == 0)
                {
                    return 1;
                }
                else
                {
                    return cur / max;
                }
            }
        }
        //events
        public delegate void simplecall();
        public event simplecall OnDataUpdate;
        public event simplecall OnContractUpdate;

        /// <summary>
        /// Sets defaults for a new or about-to-be-deserialized company. Parent and globals stay
        /// unset until OnLoaded.
        /// </summary>
        public Company()
        {
            name = "none";
            logo = new Logo();
            ownername = "";
            active = true;
            loading = true;
            regionStorageActive = true;
            //amounts
            AccountBalance = 0;
            // Parent is null and units do not exist yet, so this setter takes its plain path and
            // stores 0 locally.
            CommodityStorage = 0;
            ignoreUnits = true;
            //opinion
            opPub = new InternalOpinion(); opGov = new InternalOpinion(); opMarket = new InternalOpinion();
            // The opinion objects must exist before these setters run, since SetOpinion writes
            // op.value. With no parent, nothing is forwarded.
            OpinionGov = 0; OpinionMarket = 0; OpinionPublic = 0;
            //lists
            DepletionWarningLevel = 0;
            // IDs start at 1; OnDataLoaded raises the value past any loaded ID.
            NextUnitID = 1;
            gameover = false;
            bankWatchLevel = 0;
            contracts = new List<Contract>();
            eventsdone = new List<string>();
            reports = new List<FinancialReport>();
            units = new List<SingleUnit>();
            messages = new MessageQueue();
            targets = new List<Target>();
            tempeffects = new List<TemporaryEffect>();
            //reporting
            crep = null;
        }
        #region loadinit
        /// <summary>
        /// initialize only data stuff, no messages etc.
        /// called by networklite receive
        /// </summary>
        /// <param name="g"></param>
        public virtual void OnDataLoaded(Game g)
        {
            // The owner is looked up by name when it is missing or was renamed, and the first
            // player with that name wins. If that player is the current player and no current
            // company is set, this company becomes the current one.
            if (owner == null || owner.name != ownername) //if we arrive here without an owner or a changed owner, find it
            {
                foreach (var p in g.players)
                {
                    if (p.name == ownername)
                    {
                        owner = p;
                        GlobalTools.LogInfo("Found Owner of " + name + " to be " + owner.name);
                        if (p == g.CurrentPlayer && g.CurrentCompany == null)
                        {
                            //set CurrentCompany to ourselves
                            g.CurrentCompany = this;
                            GlobalTools.LogInfo("Using " + name + " as CurrentCompany");
                        }
                        break;
                    }
                }
            }
            if (owner == null)
            {
                GlobalTools.LogError("Did NOT find owner for " + name);
            }
            //find main player
            if (!(this is MainCompany))
            {
                // A child registers with the first MainCompany owned by the same player. The null
                // check afterwards logs an error when that registration left no parent.
                foreach (var c in g.companies)
                {
                    if (c.owner == this.owner && c is MainCompany)
                    {
                        ((c as MainCompany)).RegisterChild(this);
                        break;
                    }
                }
                if (parent == null)
                {
                    GlobalTools.LogError("Didn't find parent for non-maincompany " + this.ToString() + " (Owner " + ownername + ")");
                }
            }
            //realize unit classes and set uid
            for (int i = 0; i < units.Count; i++)
            {
                // Deserialized units are replaced by their concrete classes through
                // SingleUnit.Factory, and NextUnitID is pushed past the largest ID: IDs 3 and 7
                // give 8.
                SingleUnit s = SingleUnit.Factory(units[i]);
                s.OnLoaded();
                if (s.UniqueID >= NextUnitID)
                {
                    NextUnitID = s.UniqueID + 1;
                }
                units[i] = s;
            }
            //look for unassigned ID
            foreach (var us in units)
            {
                // Units without an ID (-1) are numbered only after the maximum is known, so new
                // IDs never collide with loaded ones.
                if (us.UniqueID == -1)
                {
                    us.UniqueID = NextUnitID++;
                }
            }

            // Contracts with a zero unit price are dropped. The index only advances when nothing
            // was removed, so the element that shifts into the slot is not skipped.
            for (int i = 0; i < contracts.Count; )
            {
                if (contracts[i].pricePerUnit == 0)
                {
                    contracts.RemoveAt(i);
                } else
                {
                    i++;
                }
            }
        }
        /// <summary>
        /// generates random name for company
        /// </summary>
        /// <returns></returns>
        string RandomName()
        {
            // Random company name plus suffix, both from GlobalTools.
            return GlobalTools.GetRandomName(true) + " " + GlobalTools.GetRandomSuffix(true);
        }
        public virtual void OnLoaded(Game g)
        {
            // Order matters: capacity checks and both message flags are set before the data is
            // rebound. The depleted message is armed only while reserve remains, so an already
            // exhausted site does not announce it again.
            ignoreUnits = false;
            _generateStorageFullMessage = true;
            _generateDepletedMessage = g.scenario != null && g.scenario.DepletingReserve && site != null && site.CurrentReserve > 0;
            OnDataLoaded(g);
            foreach (var us in units)
            {
                us.OnLoaded(g.tc.CurrentTime);
                us.OnHandleAction += HandleUnitAction;
            }
            ExtractedAmount = 0;
            ctime = g.tc.CurrentTime;
            // No safety roll during the first SafetyInterval months of a scenario. Later loads
            // schedule the next roll at noon, three days ahead.
            if (ctime < g.ScenarioStartTime.AddMonths(SafetyInterval))
            {
                nextSafetyRoll = g.ScenarioStartTime.AddMonths(SafetyInterval);
            } else
            {
                CalcNextSafetyRoll();
            }
            // Contract sum and next delivery day both depend on the ctime set just above.
            RecalcContractSum();
            CalcNextContractDelivery();
            //prepare black market
            CalcNextBlackMarketRoll();
            // Fetches the global news queue, the unit market and the commodity market, which news
            // items, purchases and black-market offers rely on.
            InitGlobals(g);
            // The last saved report stays current, so costs booked right after loading go into the
            // same month. CheckReportPeriod replaces it on the next tick if the month has changed.
            if (reports.Count > 0)
            {
                //get last report and use it (to sum up incoming costs while offline)
                crep = reports[reports.Count - 1];
            }
            else
            {
                AddMonthlyReport();
            }
            // On a fresh scenario start the main company gets its own clones of the scenario
            // targets, so progress is not written into the scenario's array.
            if (g.IsScenarioStart && (this is MainCompany))
            {//fresh loaded for new session, so no targets are present. Fresh off the DB so convert it
                this.targets = new List<Target>(g.scenario.Targets.Length);
                foreach (var t in g.scenario.Targets)
                {
                    this.targets.Add((Target)t.Clone());
                }
                if (!g.IsNetworkGame)
                {
                    this.name = RandomName();
                }
            } else
            {
                // Children carry no targets; CheckTargets only evaluates the main company.
                if (!(this is MainCompany))
                {
                    this.targets = new List<Target>();
                }
                // The stored name is treated as a localization key and replaced by its localized
                // text.
                name = Loca.Get(this.name);
            }
            this.loading = false;
        }
        /// <summary>
        /// Repairs a child's survey data. A level below 2, or an empty 0..0 survey range, sets the
        /// level to Math.Min(2, lvl): level 3 with range 0..0 becomes 2, while level 1 is written
        /// back as 1.
        /// </summary>
        public void CheckMapsite(Game g)
        {
            if (!(this is MainCompany) && site != null && !string.IsNullOrEmpty(site.Region))
            {
                MapSite ms = g.scenario.MapsiteForCompany(this);
                if (ms != null)
                {
                    GlobalTools.LogInfo("SanityChecking Mapsite " + this.name + " for Survey Level");
                    MapSite.SurveyData proof = ms.GetSurveyData(ownername);
                    int lvl = ms.GetSurveyLevel(ownername);
                    if (lvl < 2 || (proof.SurveyMin == 0 && proof.SurveyMax == 0)) //must be defective!
                    {
                        lvl = Math.Min(2, lvl);
                        GlobalTools.LogInfo("SanityChecking Mapsite " + this.name + " needed a survey update, Values " + proof.SurveyMin + " - " + proof.SurveyMax);
                        ms.SetSurveyLevel(ownername, lvl);
                    }
                } else
                {
                    GlobalTools.LogWarning("SanityChecking Mapsite " + this.name + " didn't find the mapsite!");
                }
            }
        }
        /// <summary>
        /// fetch important GameController globals
        /// </summary>
        /// <param name="g"></param>
        public void InitGlobals(Game g)
        {
            // The market is only replaced when the commodity has one, so a market set earlier by
            // SetMarket stays. lastCommoditySoldReset is stamped with the current time.
            ctime = g.tc.CurrentTime;
            globmsg = g.globalmsg;
            um = g.unitmarket;
            if (site != null && g.mc.hasMarket(site.CommodityID))
            {
                market = g.mc[site.CommodityID];
            }
            ctime = g.tc.CurrentTime;
            lastCommoditySoldReset = ctime;
        }
        #endregion

        #region calc
        /// <summary>
        /// Sum up some stat of all Units
        /// </summary>
        /// <param name="which">Which Resourcetype to calculate</param>
        /// <param name="addProduction">Include positive</param>
        /// <param name="addUsage">Include negative</param>
        /// <param name="includeInoperational">Also includie not-operational units (i.e. Calculating the needs)</param>
        /// <returns></returns>
        public virtual float GetSum(Resource which, bool addProduction = true, bool addUsage = true, bool includeInoperational = false, bool regionSum = true)
        {
            // Production and usage are summed separately, so each gets its own parent multiplier,
            // and only production gets the flat bonus. Unit values 50, 30 and -20 with multipliers
            // 1.1 and 1.0 and no bonus give 88 - 20 = 68.
            float sumPos = 0;
            float sumNeg = 0;
            foreach (var us in units)
            {
                // Units in delivery never count. Non-operational units count only when
                // includeInoperational asks for the full need.
                if (us.IsOperational || (includeInoperational && !us.IsBeingDelivered))
                {
                    float val = us.Property[which];
                    if (val > 0 && addProduction)
                    {
                        sumPos += val;
                    }
                    else if (val < 0 && addUsage)
                    {
                        sumNeg += val;
                    }
                }
            }
            // Needs parent to be set; this method reads it without a check.
            if (addProduction) //positive
            {
                sumPos *= parent.GetMultiplier(which, true, this);
                sumPos += parent.GetFlatBonus(which, true);
            }
            if (addUsage) //negative
            {
                sumNeg *= parent.GetMultiplier(which, false, this);
            }
            float result = sumPos + sumNeg;
            // For resources listed in GlobalTools.SumByRegion, the sums of other children in the
            // same region are added. Those children are called with regionSum false, so they do
            // not add their own siblings again.
            if (GlobalTools.SumByRegion.Contains(which) && regionSum)
            {
                foreach (var c in parent.children)
                {
                    if (c != this)
                    {
                        if (c.site.Region == this.site.Region)
                        {
                            result += c.GetSum(which, addProduction, addUsage, includeInoperational, false);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Sum up Maintenance need of all Units
        /// </summary>
        /// <param name="which">Which Resourcetype to calculate</param>
        /// <param name="addPositive">Include positive</param>
        /// <param name="addNegative">Include negative</param>
        /// <param name="includeInoperational">Also includie not-operational units (i.e. Calculating the needs)</param>
        /// <returns></returns>
        public virtual float GetMaintSum(Resource which, bool addPositive = true, bool addNegative = true, bool includeInoperational = false)
        {
            // Positive and negative maint values go into one sum, and the usage multiplier scales
            // that whole sum whenever addNegative is set.
            float sum = 0;
            foreach (var us in units)
            {
                if (us.IsOperational || (includeInoperational && !us.IsBeingDelivered))
                {//only if active or inactive but needed is positive
                    float val = us.Maint[which];
                    if (val > 0 && addPositive)
                    {
                        sum += val;
                    }
                    else if (val < 0 && addNegative)
                    {
                        sum += val;
                    }
                }
            }
            if (addNegative)
            {
                float mult = parent.GetMultiplier(which, false, this);
                sum *= mult;
            }
            return sum;
        }
        /// <summary>
        /// Raw Production Capacity, neglecting Deposit Yield
        /// </summary>
        public virtual float RawProduction
        {
            get
            {
                // The chain is a bottleneck: the smallest net sum over Comm.productionChain wins,
                // so 120, 80 and 100 give 80. A depleted site gives 0, and an empty chain leaves
                // float.MaxValue.
                float comps = float.MaxValue;
                if (IsDepleted)
                {
                    return 0;
                }
                foreach (Resource r in Comm.productionChain)
                {
                    var tmp = GetSum(r);
                    if (tmp < comps)
                    {
                        comps = tmp;
                    }
                }
                return comps;
            }
        }
        /// <summary>
        /// Usable Production Capacity, with Deposit Yield
        /// </summary>
        public virtual float Production
        {
            get
            {
                float tmp = RawProduction;
                // Yield is a percentage: raw 80 at yield 75 gives 60 per day. Needs site to be
                // set.
                return tmp * site.yield / 100f;
            }
        }
        /// <summary>
        /// Eventual Usable Production Capacity, with Deposit Yield
        /// </summary>
        public virtual float EffectiveProduction
        {
            get
            {
                // Same bottleneck as RawProduction, but counting non-operational units not in
                // delivery as well, i.e. output once idle or broken units work again.
                float comps = float.MaxValue;
                if (IsDepleted)
                {
                    return 0;
                }
                foreach (Resource r in Comm.productionChain)
                {
                    var tmp = GetSum(r, true, true, true);
                    if (tmp < comps)
                    {
                        comps = tmp;
                    }
                }
                return comps * site.yield / 100;
            }
        }
		/// <summary>
		/// Collected production capacity of children in same region; if self is child, same as Production
		/// </summary>
		public virtual float RegionProduction
        {
            get
            {
                // For a child, sums Production over each of the parent's children in its region. A
                // main company or one without a parent reports only its own Production.
                float sum = 0;
                if (parent != null && site != null && !(this is MainCompany))
                foreach (var c in parent.children)
                {
                    if (c.site.Region == site.Region)
                    {
                        sum += c.Production;
                    }
                }
                else
                {
                    sum = Production;
                }
                return (sum);                
            }
        }
		/// <summary>
		/// Maximum you can sell from storage
		/// </summary>
		public float MaximumMarketSale
        {
            get
            {
                // Rounded to whole units and never negative: 500 logistics and 320 stored allow a
                // sale of 320.
                return (float)Math.Round(Math.Max(0, Math.Min(MaximumLogCapacity, CommodityStorage)),0);
            }
        }
		/// <summary>
		/// Collected logistic capacity for current player
		/// </summary>
		public double MaximumLogCapacity
        {
            get
            {
                // Today's logistics left after contract deliveries and market sales in the region:
                // 1,000 - 300 - 200 = 500, floored at 0 and rounded.
                return (float)Math.Round(Math.Max(0f, (GetSum(Resource.logistics) - (float)dailyContractsServed - (float)dailySoldCommodity)),0);
            }
        }
		/// <summary>
		/// Collected logistic capacity for children in same region; if self is child, same as Production
		/// </summary>
		public float RegionLogCapacity
        {
            get
            {
                // Total logistics including same-region siblings, rounded, without subtracting
                // today's use.
                return (float)Math.Round(GetSum(Resource.logistics),0);
            }
        }

        /// <summary>
        /// Selfmanaged amount of contract sale per turn
        /// </summary>
        public virtual float ContractSum
        {
            get
            {
                return contractSum;

            }
        }
		/// <summary>
		/// Calculates combined Contract Content for children in same region; if self in child, same as Contract Sum
		/// </summary>
		public virtual float RegionContractSum
        {
            get
            {
                // For a child, adds ContractSum over the parent's children in its region;
                // otherwise only its own sum.
                float sum = 0;
				if (parent != null && site != null && !(this is MainCompany))
				{
					foreach (var c in parent.children)
					{
						if (c.site.Region == site.Region)
						{
							sum += c.ContractSum;
						}
					}
				} else
				{
					sum = ContractSum;
				}
				return (sum);
            }
        }
		/// <summary>
		/// current month
		/// </summary>
		public float IncomeThisMonth //for CommandCenter Display
        {
            get
            {
                // Adds up the current report's income groups by their string keys; groups with no
                // entry yet are skipped.
                if (crep == null)
                {
                    return 0;
                }
                else
                {
                    double res = 0;
                    foreach (var r in FinancialReport.INCOME)
                    {
                        if (crep.sum.ContainsKey(r.ToString()))
                        {
                            res += crep.sum[r.ToString()];
                        }
                        //when reports did not open, bad Dictionary stuff happens
                    }
                    return (float)res;
                }
            }
        }
        /// <summary>
        /// People Cost per day
        /// </summary>
        public float PeopleCost
        {
            get
            {
                // Staff need counts units not in delivery, whether operational or not: people use
                // -20 at salary 100 costs 2,000 per day.
                return GetSum(Resource.people, false, true, true) * -1 * AverageEffectiveSalary;
            }
        }
        /// <summary>
        /// Actual Commodity Produced, for CommMap
        /// </summary>
        public Commodity Comm
        {
            get
            {
                if (site!=null) 
                {
                    return site.commodity;
                } else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// A unit's whole credits use is charged to the resource as soon as the unit produces any
        /// of it. A unit with credits -50 gives 1,500 when monthly, 50 otherwise.
        /// </summary>
        public float GetCostForGenericResource(Resource which, bool monthly = true)
        {
            float sum = 0;
            foreach (var u in units)
            {
                if (u.Property[which] > 0)
                {//check first if produces that resource
                    sum += u.Property[Resource.credits] * -1; //add the amount that resource counts
                }
            }
            return (sum * (monthly ? 30 : 1)); //montly = true -> add *30
        }

        #endregion
        #region update
        protected virtual void UnitUpdate(float delta, float mcov)
        {
            // UpdateTime can fire actions that destroy the unit and drop it from units. The index
            // only advances while the unit is still present, so the element shifted into its slot
            // is updated next.
            for (int i = 0; i < units.Count; )
            {
                var unit = units[i];
                unit.UpdateTime(delta, ctime, mcov);
                if (units.Contains(unit)) //havent been removed
                {
                    i++;
                }
                else
                { //otherwise jump to next one
                }
            }
        }
        protected virtual void CurrentReportAdd(ReportGroup r, double sum)
        {
            // Each entry also goes to the parent's CurrentReportAdd, so the owner's report gathers
            // the sums of all children. Needs crep and parent to be set.
            crep.AddSum(r, sum);
            //update upline
            parent.CurrentReportAdd(r, sum); 
        }
        protected virtual void CurrentReportAdd(Resource r, double sum)
        {
            crep.AddSum(r, sum);
            //update upline
            parent.CurrentReportAdd(r, sum);
        }
        Message DepMessage(double depdays)
        {
            // Warning naming the company, the localized region and the remaining time. It expires
            // 30 days after the predicted depletion.
            Message m = new Message(ctime, 4, "msg_warndepleted", Message.Area.general, depdays+30);
            m.data = new string[] { name, Loca.Get("region_" + site.Region), Loca.GetTimespan(depdays) };
            return m;
        }
        double HandleDepletion(double commodity)
        {
            // Output is first capped by free storage, so output that storage cannot take does not
            // use up reserve.
            double storagefree = CommodityStorageMax - CommodityStorage;//until next frame without main extraction yet
            double toadd = Math.Min(commodity, storagefree);
            if (toadd > 0 || (IsDepleted  && _generateDepletedMessage)) //still effective amount to do something
            {
                // Then capped by the remaining reserve: 50 free units with 20 reserve left give
                // 20.
                toadd = Math.Max(0, Math.Min(toadd, site.CurrentReserve));
                // A reserve of zero posts the depleted message once and clears its flag; later
                // calls pass the amount through unchanged.
                if (toadd == 0 && _generateDepletedMessage)//have to warn, no more event because IsDepleted leads to commodity = 0
                {
                    var Dm = new Message(ctime, (int)UrgencyString.TooltipWarning, "msg_oilfielddepleted", Message.Area.general, 180);
                    Dm.data = new object[] { name, Loca.Get("region_" + site.Region)};
                    messages.AddMessage(ctime,Dm,true);
                    _generateDepletedMessage = false;
                }
                else if (toadd == 0)
                { //just stop, drilling may continue but produces nothing anyways
                    // Nothing fits in the reserve and the message was already sent, so nothing is
                    // produced.
                    commodity = 0;
                }
                else
                {
                    commodity = Math.Min(commodity, site.CurrentReserve);
                    double days = DepletionDays;

                    // Bands are checked from the nearest. With 80 days left and level 0, the
                    // 92-day band sets level 2 and sends one message, skipping level 1.
                    if (days > 0)
                    {
                        bool newone = false;
                        if (days < 31 && DepletionWarningLevel < 3)
                        {
                            DepletionWarningLevel = 3;
                            newone = true;
                        } else if (days < 92 && DepletionWarningLevel < 2)
                        {
                            DepletionWarningLevel = 2;
                            newone = true;
                        } else if (days < 183 && DepletionWarningLevel < 1)
                        {
                            DepletionWarningLevel = 1;
                            newone = true;
                        }
                        if (newone)
                        {
                            messages.AddMessage(ctime, DepMessage(days), true);
                        }
                    }

                }
            }
            //otherwise commodity = set above so no effect

            return commodity;
        }
        /// <summary>
        /// Update Game Data (storage, logistics etc.) after delta seconds have passed since last Update
        /// </summary>
        /// <param name="delta">seconds since last call</param>
        internal virtual void AdvanceTime(float delta, Game game)
        {
            if (gameover) //no update
            {
                return;
            }
            //calculations for production
            float timeFact = delta / 86400f; // fraction of day
            // The report period is checked first, so this tick's costs land in the right month.
            // ctime is only updated further down, so the check and the unit accounting use the
            // previous tick's time.
            CheckReportPeriod();
            HandleUnitAccounting(timeFact);

            // Daily capacity scaled to the tick: 240 per day over 3,600 seconds gives 10, and 7.5
            // at yield 75.
            float theoreticmax = RawProduction * timeFact; //tonnes
            double realcommodity = theoreticmax * site.yield / 100;
            ctime = game.tc.CurrentTime;
            messages.Update(ctime);

            // Depletion also runs at zero output while the depleted message is still armed, so
            // that message can still fire.
            if (GameScenario.active.DepletingReserve)
            {
                if (realcommodity > 0   || (IsDepleted && _generateDepletedMessage))
                {
                    realcommodity = HandleDepletion(realcommodity);
                }
            }
            // Storage before the addition, so prodRow below measures what actually fitted after
            // clamping.
            double cs = CommodityStorage;
            try
            {
                CommodityStorage += realcommodity; //add production and drillings
            }
            catch (Exception e)
            {
                // A full store posts one storage-full message until the storage-available message
                // arms it again. Any other error is only logged, so the tick goes on.
                if (e.Message == "storagefull")
                {
                    if (_generateStorageFullMessage)
                    {
                        messages.AddMessage(ctime, 5, "msg_storagefull", Message.Area.storage);
                        _generateStorageFullMessage = false;
                    }
                }
                else
                {
                    GlobalTools.LogError("Error adding " + realcommodity + " to Storage " + this.CommodityStorage.ToString() + ": " + e.Message);
                }
            }
            // Reserve, extracted total and ExtractedAmount drop only by the stored amount, so
            // output cut off by full storage stays in the ground.
            double prodRow = CommodityStorage - cs;            
            CurrentReportAdd(ReportGroup.commodityProduction, prodRow);
            if (prodRow > 0)
            {
                site.CurrentReserve -= prodRow;
                site.ResourceExtracted += prodRow;
                ExtractedAmount += prodRow;
            }
            

            float mcov = MaintenanceCoverage;
            // The opinion-resource sum is compared before and after the unit updates. If arrivals
            // or losses changed it, SetPR spreads the PR budget over the new total.
            float oldOp = GetSum(Resource.opinion, true, true,false);
            UnitUpdate(delta, mcov);
            if (GetSum(Resource.opinion, true, true, false) != oldOp)
            {//company gained/lost unit with opinion but kept or gained PR    
                SetPR(PRPublic, PRMarket, PRGov);
            }
            // No update event here, since RaiseDataUpdate runs at the end of the tick anyway.
            ExpireTemporaryEffects(ctime, false);
            // Tutorials get no accidents and no black-market offers.
            if (!game.IsTutorial)
            {
                HandleSafety();
                HandleBlackMarket();
            }
            // Contracts, targets and game over are checked after production and unit updates, so
            // they see this tick's storage and balance.
            HandleContracts();
            CheckTargets();
            CheckGameover();
            RaiseDataUpdate();
        }
        #endregion

        #region mapsite
        /// <summary>
        /// The company works on its own CompanySite copy, reset by Reset, while the map site
        /// records this company as its owner.
        /// </summary>
        public virtual void AssignMapSite(MapSite ms)
        {
            CompanySite cs = new CompanySite();
            ms.CopyTo(cs);
            cs.Reset();
            this.site = cs;
            ms.Owner = this;
        }
        #endregion
        #region targets
        public virtual void CheckTargets()
        {
            // Only the main company has targets, since OnLoaded gives children an empty list.
            if (!(this is MainCompany)) return;

            // alldone starts true, so with an empty target list the first check ends the game as
            // all targets met.
            bool alldone = true;
            foreach (var t in targets)
            {
                try
                {
                    bool done = t.CheckDone(this, this.ctime);                    
                    alldone &= done;
                } catch (TargetFailedException)
                {
                    RaiseGameover(new GameOverInfo(GameOverInfo.Type.TargetFailed, t));
                    return;
                }
                catch (Exception e)
                {
                    GlobalTools.LogError("Target " + t.ToString() + " Exception: " + e.Message);
                }
            }
            if (alldone)
            {
                RaiseGameover(new GameOverInfo(GameOverInfo.Type.AllTargetsMet, null));
            }
        }
        #endregion
        #region gameover
        protected virtual void CheckGameover()
        {
            // Children defer to the main company, which owns the targets and the balance.
            if (!(this is MainCompany))
            {
                this.parent.CheckGameover();
                return;
            }
            //not always per day, but here for simplicity
            foreach (var t in GameScenario.active.Gameovers)
            {
                // The first satisfied scenario game-over condition ends the game as Timeout;
                // otherwise the bank watch runs.
                if (t.CheckDone(this, ctime)) //key, day
                {//game ends
                    RaiseGameover(new GameOverInfo(GameOverInfo.Type.Timeout, t));
                    return;
                }
            }
            CheckBankWatch();
        }
        protected virtual void RaiseGameover(GameOverInfo gameOverInfo)
        {
            // The flag stops AdvanceTime and makes selling, buying and destroying return early.
            // Listeners learn the result through OnGameover.
            this.gameover = true;
            GlobalTools.LogWarning("Raising Gameover for Company " + name+": "+gameOverInfo.why+", won = " + gameOverInfo.won.ToString());

            if (OnGameover != null)
            {
                OnGameover(gameOverInfo);
            }
        }
        /// <summary>
        /// Performed by Game.CompanySubmit data Submission - End the game after other players win/lose and are finished
        /// </summary>
        public virtual void NetworkedGameover(bool solesurvivor = true)
        {
            // Ends a networked game from outside: sole survivor, or another player finished first.
            if (solesurvivor)
            {
                RaiseGameover(new GameOverInfo(GameOverInfo.Type.SoleSurvivor, null));
            }
            else
            {
                RaiseGameover(new GameOverInfo(GameOverInfo.Type.OtherPlayerQuicker, null));
            }
        }
        void IssueUniqueEvent(string eventcap, bool skipmessage = false)
        {
            // The news item is dated one day ahead and goes to the global queue. With skipmessage
            // the key is only recorded, which still blocks a later message for it.
            if (!eventsdone.Contains(eventcap))
            {
                if (!skipmessage)
                {
                    Message m = new Message(ctime.AddDays(1), (int)UrgencyString.DayNotable, eventcap, Message.Area.news, 180);
                    m.data = new object[] { name };
                    globmsg.AddMessage(ctime, m, true);
                }
                eventsdone.Add(eventcap);
            }
        }
        #endregion
        #region safety
        public void CreateBlackMarketEvent(bool reporterror = false)
        {
            // Offers need storage of at least BlackMarketStorageMin of capacity. With reporterror
            // the shortfall is thrown instead of skipped silently.
            if (gameover) { return; }
            float max = GetSum(Resource.storage);
            if (CommodityStorage >= max * BlackMarketStorageMin)
            {
                // The offer amount is a percentage of storage from BlackMarketAmount, rounded to
                // steps of 200, then lowered by 200 until it fits: 10,000 stored at 50 gives
                // 5,000.
                float use = Range.RoundStepped((float)CommodityStorage * BlackMarketAmount.GetStepped() / 100, 200);
                while (use > this.CommodityStorage)
                {
                    use -= 200;
                }
                if (use > 0)
                {
                    // The price is 10% above the market price, rounded to 1,000: 5,000 at a price
                    // of 60 gives 330,000. Needs market to be set.
                    float price = Range.RoundStepped(use * (market.CurrentPrice * 1.1f), 1000);
                    // Picks one of seven text variants, 1 to 7; the answer keys use the same
                    // number.
                    int varianteChosed = GlobalTools.RandGen.Next(7) + 1;
                    blackMarket = new Message(ctime, 3, "sms_black" + varianteChosed, Message.Area.blackmarket, 180);
                    blackMarket.data = new object[] { GlobalTools.nf(use, "N0"), GlobalTools.nf(price, "N0") };
                    // GiveBlackMarketResponse casts detaildata back in this order: amount, price,
                    // variant.
                    blackMarket.detaildata = new object[] { use, price, varianteChosed };
                    messages.AddMessage(ctime, blackMarket, true);
                }
            }
            else if (reporterror)
            {
                throw new NotSupportedException(string.Format("BlackMarket: Error creating Event, Storage {0} < {1} ({2}% Total)", this.CommodityStorage, GlobalTools.nf(max*BlackMarketStorageMin,"N0"), 100*BlackMarketStorageMin));
            }
        }
        protected void HandleBlackMarket()
        {
            // Rolls at most once per slot and schedules the next slot, 17:00 the next day, whether
            // or not an offer came.
            if (nextBlackMarketRoll < ctime)
            {
                if (GlobalTools.RollChance(BlackMarketChance))
                {
                    CreateBlackMarketEvent(false);
                }
                CalcNextBlackMarketRoll();
            }
        }
        public Message GiveBlackMarketResponse(bool doaccept)
        {
            if (blackMarket == null)
            {
                throw new NotImplementedException("BlackMarketResponse: no BlackMarket Transaction pending");
            }
            // langkey stays empty until one of the branches below chooses the answer text.
            Message ret = new Message(ctime, 3, "", Message.Area.blackmarket, 180);
            int variante = (int)blackMarket.detaildata[2];
            if (doaccept)
            {
                // Money and commodity move first, then government opinion drops by 1.5. The chance
                // of being caught is then computed from the lowered opinion.
                float use = (float)blackMarket.detaildata[0];
                float price = (float)blackMarket.detaildata[1];
                this.ModifyAccountBalance(ReportGroup.specialincome, price);
                CommodityStorage -= use;
                OpinionGov += BlackMarketAcceptOpinionChange;
                if (GlobalTools.RollChance(OpinionEffectBMAcceptFailChance))
                {
                    ret.langkey = string.Format("sms_black{0}_fail", variante);
                    // Being caught keeps the deal money but books a fine of 1.25 times the price
                    // as a contract penalty.
                    float fine = price * BlackMarketFineAmount;
                    ModifyAccountBalance(ReportGroup.contractpenalty, -fine);
                    ret.data = new object[] { GlobalTools.nf(fine, "N0") };
                }
                else
                {
                    ret.langkey = string.Format("sms_black{0}_ok", variante);
                }
            }
            else
            {
                // Declining may reveal the offer as a test, which raises government opinion by
                // 0.5.
                if (GlobalTools.RollChance(OpinionEffectBMDenyBonusChance))
                {
                    ret.langkey = string.Format("sms_black{0}_test", variante);
                    OpinionGov += BlackMarketTestOpinionChange;
                }
                else
                {
                    ret.langkey = string.Format("sms_black{0}_nok", variante);
                }
            }
            // Clearing the offer means a second answer to the same offer throws.
            blackMarket = null;
            RaiseDataUpdate();
            return ret;
        }
        protected void HandleSafety()
        {
            if (nextSafetyRoll < ctime)
            {
                // Below 0.95 coverage the accident chance grows with the shortfall (0.95 - cov) /
                // 0.95, passed to Lerp with the range 0 to 0.02: coverage 0.475 gives a shortfall
                // of 0.5. Only operational units that use safety can be hit.
                float safetycov = SafetyCoverage;
                if (safetycov < 0.95f)
                {
                    //danger without machines
                    if (GlobalTools.RollChance(GlobalTools.Lerp((0.95f - safetycov) / 0.95f, 0, 0.02f)))
                    {
                        //unsafe condition
                        var unsaf = units.FindAll(x => x.Property[Resource.safety] < 0 && x.IsOperational);
                        if (unsaf.Count > 0)
                        {
                            var acc = unsaf[GlobalTools.RandGen.Next(0, unsaf.Count)];
                            float effect = ((0.95f - safetycov) / 0.95f);
                            float damage = (float)Math.Round(GlobalTools.Lerp(effect, 2F, 21F),0); //2-21% housing and people damage
                            float durate = (float)Math.Min(acc.state - BlackMarketChance, GlobalTools.Lerp(effect, BlackMarketChance, 0.15F)); //0,01 - 15%
                            UnitAccident(ctime, acc, damage,durate);
                        }
                    }
                }
                // The next roll is scheduled whether or not an accident happened.
                CalcNextSafetyRoll();
            }
        }
        protected void CalcNextSafetyRoll()
        {
            // Anchored at noon of the current day, so rolls fall at a fixed time three days apart
            // whatever the tick length.
            nextSafetyRoll = new DateTime(ctime.Year, ctime.Month, ctime.Day,12,0,0).AddDays(SafetyInterval); ////12:00 every !3! days
        }
        protected void CalcNextBlackMarketRoll()
        {
            // Next black-market roll at 17:00 of the following day.
            nextBlackMarketRoll = new DateTime(ctime.Year, ctime.Month, ctime.Day, 17, 0, 0).AddDays(BlackMarketInterval);
        }
        protected void CalcNextContractDelivery()
        {
            // Contracts are delivered once per day, at the first tick after midnight.
            nextContractDelivery = ctime.Date.AddDays(1);
        }
        #endregion

        /// <summary>
        /// Invoke Event for other parts of the Model to update UI state, for example
        /// </summary>
        public virtual void RaiseDataUpdate()
        {
            if (OnDataUpdate  != null)
            {
                OnDataUpdate();
            }            
        }

        #region selloil
        /// <summary>
        /// Sells a certain amount of oil, if possible
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="m"></param>
        public void SellCommodity(float amount, Market m)
        {
            // The amount is clamped to 0, then to the stored amount, then to MaximumMarketSale:
            // asking 800 with 600 stored and 500 sale capacity sells 500.
            if (gameover) { return; }
            //check amount
            if (amount < 0)
            {
                amount = 0;
            }
            if (amount > CommodityStorage)
            {
                amount = (float)CommodityStorage;
            }
            if (amount > MaximumMarketSale)
            {
                amount = MaximumMarketSale;
            }

            // Priced at the current market price, before this sale lowers demand.
            float price = m.CurrentPrice * amount;
            // A sale from over-full storage still signals storagefull even though the amount was
            // removed, so that exception is ignored here.
            try
            {
                CommodityStorage -= amount;
            }
            catch (Exception e)
            {
                if (e.Message != "storagefull")
                {
                    throw e;
                }
            }
            ModifyAccountBalance(ReportGroup.marketincome, price);
            // Sales are counted, truncated to whole units, on the parent's report, and the million
            // milestone is checked against that total.
            parent.crep.commoditySold += (int)amount; //report
            // Raising today's sold counter lowers MaximumLogCapacity for later sales and
            // deliveries on the same day.
            dailySoldCommodity += amount;
            if (parent.crep.commoditySold >= 1000000)
            {
                IssueUniqueEvent("np_market_1M");
            }
            // Negative demand change applied after pricing, so the next sale sees the effect.
            m.ModifyDemand(-amount, true); //apply demand effect

            RaiseDataUpdate();
        }
        #endregion
        #region calc and whatif
        public float CalculateWhatIfProduction(ResourceValue[] mods, bool includeInactive = false)
        {
            // Applies hypothetical changes to the chain sums without touching any unit; changes to
            // resources outside the chain are ignored. Sums of 80 and 100 with +30 on the first
            // give a bottleneck of 100, then yield is applied.
            Dictionary<Resource, float> current = new Dictionary<Resource, float>(4);
            foreach (Resource r in Comm.productionChain)
            {
                current.Add(r, GetSum(r, true, true, includeInactive));
            }
            foreach (ResourceValue r in mods)
            {
                if (current.ContainsKey(r.type))
                {
                    current[r.type] += r.val;
                }
            }
            float n = float.MaxValue;
            foreach (Resource r in Comm.productionChain)
            {
                if (current[r] < n)
                {
                    n = current[r];
                }
            }
            return (n * site.yield / 100);
        }

        #endregion
        #region report
        public bool HasReportForYear(int year)
        {
            foreach (var fr in reports)
            {
                if (fr.date.Year == year)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasReportForYearMonth(int year, int month)
        {
            foreach (var fr in reports)
            {
                if (fr.date.Year == year && fr.date.Month == month)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts monthly reports dated in the given year, e.g. 12 for a full year.
        /// </summary>
        public int HasReportsForYear(int year)
        {
            int count = 0;
            foreach (var fr in reports)
            {
                if (fr.date.Year == year)
                {
                    count++;
                }
            }
            return count;
        }
        public virtual float GetYearlySum(ReportGroup which, int year)
        {
            float sum = 0;
            // Expands the group into its summary groups and adds their sums from every report
            // dated in the year.
            ReportGroup[] use = FinancialReport.GetSummaryReportGroup(which);
            foreach (var fr in reports)
            {
                if (fr.date.Year == year)
                {
                    sum += fr.GetGroupSum(use);
                }
            }
            return sum;
        }
        /// <summary>
        /// First report of that month, or null when none exists.
        /// </summary>
        public FinancialReport GetMonthlyReport(int year, int month)
        {
            foreach (var fr in reports)
            {
                if (fr.date.Year == year && fr.date.Month == month)
                {
                    return fr;
                }
            }
            return null;
        }
        protected virtual void AddMonthlyReport()
        {
            // The new report is dated on the first of the month. In January, previous-year income
            // minus expense above 1,000,000 issues the success news once.
            var monthStart = new DateTime(ctime.Year, ctime.Month, 1);
            crep = new FinancialReport(monthStart);
            if (ctime.Month == 1 && reports.Count > 0)
            {
                if (GetYearlySum(ReportGroup.overallIncome, ctime.Year - 1) - GetYearlySum(ReportGroup.overallExpense, ctime.Year - 1) > 1000000)
                {
                    IssueUniqueEvent("np_company_success");
                }
            }
            reports.Add(crep);
        }
        /// <summary>
        /// Starts a report when none exists, or when ctime has moved into another month or year.
        /// </summary>
        protected void CheckReportPeriod()
        {
            //new report?
            if (crep == null)
            {
                AddMonthlyReport();
            }
            //createnew?
            if (crep.date.Month != ctime.Month || crep.date.Year != ctime.Year)
            {
                AddMonthlyReport();
            }

        }

        /// <summary>
        /// Accounts for people costs, special costs etc.
        /// </summary>
        protected void HandleUnitAccounting(float timeFact)
        {
            // Pscale is the per-person cost for this tick: salary 3,000 and timeFact 1 give 100.
            float Pscale = this.AverageEffectiveSalary / 30 * timeFact; //1 means 30 manager = 1 worker
            float delta = 0;
            float steps;
            float people;
            foreach (var u in units)
            {//sum up actual stuff from units
                //negative value by units costs, postive income
                if (!u.IsBeingDelivered)
                {
                    steps = 0;
                    people = u.Property[Resource.people];
                    // A unit needing 10 people then costs 1,000, booked under overallPeople.
                    if (people < 0)
                    {
                        steps = people * Pscale * -1;
                        //add!
                        CurrentReportAdd(ReportGroup.overallPeople, steps);
                    }
                    // The credits use is added on top (credits -200 adds 200), and the total is
                    // booked to the unit's production types in equal parts: two types get 600
                    // each.
                    steps -= u.Property[Resource.credits] * timeFact;
                    var actual = u.ProductionValues;
                    if (actual.Length == 1)
                    {
                        CurrentReportAdd(actual[0].type, steps);
                    }
                    else
                    { //more then one result, distribute
                        var dset = steps / actual.Length;
                        foreach (var c in actual)
                        {
                            CurrentReportAdd(c.type, dset);
                        }
                    }
                    // All unit costs are summed and charged to the balance once, outside
                    // ModifyAccountBalance, then the bank watch runs.
                    delta += steps;
                }
            }
            //charge
            AccountBalance -= delta;
            CheckBankWatch();
        }
        /// <summary>
        /// manipulates account balance and updates report
        /// </summary>
        /// <param name="delta">positive = revenue/income, negative = cost/expense</param>
        public virtual void ModifyAccountBalance(ReportGroup r, float delta)
        {
            // The report stores the amount without sign; the group decides whether it counts as
            // income or cost. A penalty of -500 lowers the balance by 500 and adds 500 to
            // contractpenalty.
            AccountBalance += delta;
            CurrentReportAdd(r, Math.Abs(delta));
            CheckBankWatch();
            RaiseDataUpdate();
        }

        #endregion

        #region bankwatch
        /// <summary>
        /// Children defer to the main company, which owns the balance.
        /// </summary>
        protected virtual void CheckBankWatch()
        {
            if (!(this is MainCompany))
            {
                this.parent.CheckBankWatch();
                return;
            }
            // At or below the shutdown limit the game ends at once, whatever the current warning
            // level.
            if (bankWatchLevel < 5 && GameScenario.active.AccountBankShutdown >= AccountBalance)
            {
                //negative balance, go to gameover
                bankWatchLevel = 5;
                Message m = new Message(ctime, (int)UrgencyString.TooltipWarning, "msg_bankwatchshutdown", Message.Area.bank, 180);
                m.data = new object[] { GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0") };
                messages.AddMessage(ctime, m, true);
                GlobalTools.LogInfo("BankWatch Shutdownbalance, GameOver");
                RaiseGameover(new GameOverInfo(GameOverInfo.Type.BankShutdown, null));
                return;
            } else
            {
                
                // Rising above the warning limit ends any watch. A message is sent only if the
                // watch had got past the silent grace week.
                if (bankWatchLevel > 0 && AccountBalance > GameScenario.active.AccountBankWarning)
                {
                    //bostive balance, end watch
                    if (bankWatchLevel > 1)
                    {
                        Message m = new Message(ctime, (int)UrgencyString.ReportSuccess, "msg_bankwatchended", Message.Area.bank, 180);
                        m.data = new object[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0") };
                        messages.AddMessage(ctime, m, true);
                    }
                    GlobalTools.LogInfo("BankWatch Balance fixed, Level 0");
                    bankWatchLevel = 0;
                }
                // At or below the warning limit the watch escalates one level each time its
                // timeout passes, using the main company's clock.
                if (AccountBalance <= GameScenario.active.AccountBankWarning)
                {
                    //bank watch
                    if (bankWatchLevel == 0)
                    {
                        bankWatchLevel = 1;
                        bankWatchTimeout = ctime.AddDays(7); //7 days grace
                        GlobalTools.LogInfo("BankWatch Level 1, Timeout on " + bankWatchTimeout);
                    }
                    // After the 7-day grace, the first warning goes out both privately and as
                    // news.
                    if (bankWatchLevel == 1 && ctime > bankWatchTimeout)
                    { //a week since warn
                        bankWatchLevel = 2;
                        GlobalTools.LogInfo("BankWatch Level 2");
                        //issue message
                        Message m = new Message(ctime, (int)UrgencyString.DayGood, "msg_bankwatchstarted", Message.Area.bank, 180);
                        m.data = new object[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0"), 
                            GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"), 
                            Loca.GetTimespan(GameScenario.active.AccountBankTimeout) };
                        messages.AddMessage(ctime, m, true);
                        bankWatchTimeout = ctime.AddDays(GameScenario.active.AccountBankTimeout - 30); //game over at Bankday, so we need 3 messages but with at least 7 days in between
                        m = new Message(ctime.AddDays(1), (int)UrgencyString.DayNotable, "np_bankwarn_2", Message.Area.news, 180);
                        m.data = new object[] { this.name };
                        globmsg.AddMessage(ctime, m, true);
                        GlobalTools.LogInfo("BankWatch Level 2, Timeout on " + bankWatchTimeout);
                    }
                    // Level 3 follows once the timeout set at level 2 has passed, and allows 16
                    // more days.
                    if (bankWatchLevel == 2 && ctime > bankWatchTimeout)
                    { //another, final month since first warn!
                        bankWatchLevel = 3;
                        GlobalTools.UnlockAchievement("bankwarn_3");
                        //Issue Message
                        Message m = new Message(ctime, (int)UrgencyString.DayGood, "msg_bankwatchwarning", Message.Area.bank, 180);
                        m.data = new object[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0"), 
                            GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"), 
                            Loca.GetTimespan(30)};
                        messages.AddMessage(ctime, m, true);
                        bankWatchTimeout = ctime.AddDays(16);
                        m = new Message(ctime.AddDays(1), (int)UrgencyString.DayNotable, "np_bankwarn_3", Message.Area.news, 180);
                        m.data = new object[] { this.name };
                        globmsg.AddMessage(ctime, m, true);
                        GlobalTools.LogInfo("BankWatch Level 3, Timeout on " + bankWatchTimeout);
                    }
                    // Final warning, 14 days before the game ends.
                    if (bankWatchLevel == 3 && ctime > bankWatchTimeout)
                    {//final warn
                        bankWatchLevel = 4;
                        Message m = new Message(ctime, (int)UrgencyString.DayGood, "msg_bankwatchfinalwarning", Message.Area.bank, 180);
                        m.data = new object[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0"), 
                            GlobalTools.nf(GameScenario.active.AccountBankShutdown, "N0"), 
                            Loca.GetTimespan(14) };
                        messages.AddMessage(ctime, m, true);
                        bankWatchTimeout = ctime.AddDays(14);
                        GlobalTools.LogInfo("BankWatch Level 4, Timeout on " + bankWatchTimeout);
                        m = new Message(ctime.AddDays(1), (int)UrgencyString.DayNotable, "np_bankwarn_4", Message.Area.news, 180);
                        m.data = new object[] { this.name };
                        globmsg.AddMessage(ctime, m, true);
                    }
                    // The last timeout has passed: the game ends as BankTimeout.
                    if (bankWatchLevel == 4 && ctime > bankWatchTimeout)
                    { //game over!
                        Message m = new Message(ctime, (int)UrgencyString.TooltipWarning, "msg_bankwatchtimeout", Message.Area.bank, 180);
                        m.data = new object[] { GlobalTools.nf(GameScenario.active.AccountBankWarning, "N0"), Loca.GetTimespan(GameScenario.active.AccountBankTimeout) };
                        messages.AddMessage(ctime, m, true);
                        GlobalTools.LogInfo("BankWatch Level 4, GameOver");
                        RaiseGameover(new GameOverInfo(GameOverInfo.Type.BankTimeout, null));

                    }
                }
            }
        }
        #endregion
        #region PR
        /// <summary>
        /// Shifts all three opinions at once; each change goes through SetOpinion, so it is clamped
        /// and forwarded.
        /// </summary>
        protected virtual void OpinionMod(float deltaPub, float deltaMarket, float deltaGov)
        {
            OpinionGov += deltaGov;
            OpinionMarket += deltaMarket;
            OpinionPublic += deltaPub;
        }
        /// <summary>
        /// Resource.opinion applies delta to all three opinions; the specific opinion resources
        /// change only their own.
        /// </summary>
        public virtual void OpinionMod(float delta, Resource which)
        {
            if (which == Resource.opinion || which == Resource.opinionGov)
            {
                OpinionGov += delta;
            }
            if (which == Resource.opinion || which == Resource.opinionMarket)
            {
                OpinionMarket += delta;
            }
            if (which == Resource.opinion || which == Resource.opinionPub)
            {
                OpinionPublic += delta;
            }
        }

        /// <summary>
        /// Holds one opinion value, which SetOpinion keeps between -10 and 10.
        /// </summary>
        protected class InternalOpinion
        {
            public float value;
            public float lastmsg;

            public InternalOpinion()
            {
                value = 0;
                lastmsg = -99;
            }
        }

        /// <summary>
        /// Only the main company's instances hold the values used; a child's getters read the
        /// parent's instances.
        /// </summary>
        [XmlIgnore]
        protected InternalOpinion opPub, opGov, opMarket;

        protected void SetOpinion(Resource which, float val, bool skipMessage = false)
        {
            // Children forward to the parent, so clamping and events happen once, on the main
            // company. Values are clamped to -10..10: adding 3 to 9 stores 10.
            if (parent != null && parent != this)
            {
                parent.SetOpinion(which, val, skipMessage);
                return;
            }
            //clamp check
            val = (float)Math.Max(-10, Math.Min(+10, val));
            //choose opinion
            InternalOpinion op;
            string ctype = "market";
            string privalueKey = "salesmanpr";
            switch (which)
            {
                case Resource.opinionPub:
                    op = opPub;
                    ctype = "pub";
                    privalueKey = "prprofi";
                    break;
                case Resource.opinionGov:
                    op = opGov;
                    ctype = "gov";
                    privalueKey = "lobbyist";
                    break;
                case Resource.opinionMarket:
                    op = opMarket;
                    break;
                default:
                    throw new NotImplementedException("SetOpinion can only be called for specific opinion Resources!");
            }
            //check opinion limits
            skipMessage = true; //#2122
            if (globmsg != null && !skipMessage)
            {
                for (int i = 0; i < MsgThres.Length; i++)
                {//go through warnings, fire if passed
                    float oldop = op.value;
                    if ((oldop < MsgThres[i] && val >= MsgThres[i]) || (oldop > MsgThres[i] && val <= MsgThres[i]))
                    {
                        if (op.lastmsg == MsgThres[i]) //dont flood messages
                        {
                            break;
                        }
                        Message m = new Message(ctime, (int)UrgencyString.DayNotable, string.Format("np_meinung_{0}_{1}", ctype, i + 1), Message.Area.news, 180);
                        m.data = new object[] { name };
                        globmsg.AddMessage(ctime, m, true);
                        op.lastmsg = MsgThres[i];
                        break;
                    }
                }
            }
            // Reaching 5 records that opinion's milestone key (prprofi, lobbyist or salesmanpr)
            // once, without a news message.
            if (val >= 5)
            {
                IssueUniqueEvent(privalueKey, true);
            }
            op.value = val;
        }

        /// <summary>
        /// A child reads its parent's value directly; setting goes through SetOpinion, which
        /// forwards as well.
        /// </summary>
        public float OpinionPublic
        {
            get
            {
                if (this is MainCompany || parent == null)
                {
                    return opPub.value;
                }
                else
                {
                    return parent.opPub.value;
                }
            }
            set
            {
                SetOpinion(Resource.opinionPub, value);
            }
        }
        public float OpinionGov
        {
            get
            {
                if (this is MainCompany || parent == null)
                {
                    return opGov.value;
                }
                else
                {
                    return parent.opGov.value;
                }
            }
            set
            {
                SetOpinion(Resource.opinionGov, value);
            }
        }
        public float OpinionMarket
        {
            get
            {
                if (this is MainCompany || parent == null)
                {
                    return opMarket.value;
                }
                else
                {
                    return parent.opMarket.value;
                }
            }
            set
            {
                SetOpinion(Resource.opinionMarket, value);
            }
        }
        /// <summary>
        /// 10 per person needed: a people use of -20 gives 200. HandlePR measures the PR budget
        /// against this.
        /// </summary>
        public virtual float OpinionPublicReq
        {
            get
            {
                return (GetSum(Resource.people, false, true, true) * -10);
            }
        }
        public virtual float OpinionGovReq
        {
            get
            {
                //nonsense implemented in children
                return (GetSum(Resource.people, false, true, true) * -10);
                }
        }
        public virtual float OpinionMarketReq
        {
            get
            {
                return (GetSum(Resource.people, false, true, true) * -10);
            }
        }

        public float OpinionEffectSalary
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Index of the first step in opinionRangeSteps above OpinionMarket, or the array length
        /// when opinion reaches the last step. Steps -5, 0 and 5 with opinion 2 give 2.
        /// </summary>
        public int OpinionEffectContractlevel
        {
            get
            {
                int result = 0;
                for (; result < ContractMarket.opinionRangeSteps.Length; result++)
                { // 2 = good, 7 = top
                    if (ContractMarket.opinionRangeSteps[result] > OpinionMarket)
                    {
                        return result;
                    }
                }
                return result;
            }
        }
        public float OpinionEffectSaleFactor
        {
            get
            {
                // (opinion + 10) / 20 maps -10..10 onto 0..1 for Lerp between 0.4 and 0.9; opinion
                // 0 passes 0.5.
                return GlobalTools.Lerp((OpinionMarket + 10) / 20F, 0.4F, 0.9F);
            }
        }
        public float OpinionEffectBMAcceptFailChance
        {
            get
            {
                // Same mapping from government opinion, with Lerp bounds 0.4 and 0.1, so higher
                // opinion moves the chance toward 0.1.
                return GlobalTools.Lerp((OpinionGov + 10) / 20F, 0.4F, 0.1F);
            }
        }
        public float OpinionEffectBMDenyBonusChance
        {
            get
            {
                return GlobalTools.Lerp((OpinionGov + 10) / 20F, 0.4F, 0.1F);
            }
        }
        public float OpinionEffectBuildingDestroyFactor
        {
            get
            {
                return 0.1f;
            }
        }
        public float OpinionEffectDeliveryTimeFactor
        {
            get
            {
                return 1;
            }
        }

        #region prbudget
        /// <summary>
        /// PR budget shares set by SetPR; together they equal the company's opinion-resource sum.
        /// </summary>
        public float PRPublic { get; set; }
        public float PRGov { get; set; }
        public float PRMarket { get; set; }
        protected virtual void HandlePR(float timeFact)
        {
            // Only the main company changes opinions from PR.
            if (parent != null && parent != this)
            {
                return;
            }
            // Slows the drift to a few points per month. Each opinion moves by timeFact * 0.1
            // times a -1..1 factor, obtained through Lerp from its budget divided by twice its
            // requirement.
            timeFact /= 7; //approx. a few points per month
            //calc each one short manually
            var value = GlobalTools.Lerp(PRPublic / (OpinionPublicReq * 2), 0, 1);
            OpinionPublic += (timeFact * 0.1F) * GlobalTools.Lerp(value, -1, 1);
            value = GlobalTools.Lerp(PRGov / (OpinionGovReq * 2), 0, 1);
            OpinionGov += (timeFact * 0.1F) * GlobalTools.Lerp(value, -1, 1);
            value = GlobalTools.Lerp(PRMarket / (OpinionMarketReq * 2), 0, 1);
            OpinionMarket += (timeFact * 0.1F) * GlobalTools.Lerp(value, -1, 1);

        }
        public virtual void SetPR(float pub = 0, float market = 0, float gov = 0)
        {
            if (parent != null && parent != this)
            {
                return;
            }
            // The budget total is the opinion-resource sum, and negative requests count as 0.
            float maxPR = GetSum(Resource.opinion);
            pub = Math.Max(pub,0); gov = Math.Max(gov,0); market = Math.Max(market, 0);
            float n = pub + gov + market;
            if (Math.Abs(n - maxPR) > 0)
            {//recalc, something differs
                // Without a usable request or budget it is split evenly: 100 gives 33, 33 and 34,
                // with market taking the remainder.
                if (n <= 0 || maxPR <= 0)
                {
                    //set all to 33%

                    pub = (float)Math.Floor(maxPR / 3);
                    gov = (float)Math.Floor(maxPR / 3);
                    market = maxPR - pub - gov;
                }
                else
                {
                    // Otherwise the split follows the requested proportions: requests 2, 1 and 1
                    // with a budget of 100 give 50 public, 25 government and 25 market. Market
                    // takes the remainder, so the total always matches the budget.
                    float pubfactor = pub / n;
                    float govfactor = gov / n;

                    pub = (float)Math.Floor(pubfactor * maxPR);
                    gov = (float)Math.Floor(govfactor * maxPR);
                    market = maxPR - pub - gov;
                }
            }
            PRPublic = pub;
            PRGov = gov;
            PRMarket = market;
        }

        #endregion
        #endregion PR

        #region contracts
        /// <summary>
        /// Signing marks the first-signing news, removes the contract from the contract market,
        /// raises market opinion by 0.2 and recomputes the daily sum before notifying listeners.
        /// </summary>
        public void AddContract(Contract c, ContractMarket cm)
        {
            IssueUniqueEvent("np_contract_sign");
            contracts.Add(c);
            cm.RemoveContract(c);
            OpinionMod(+0.2F, Resource.opinionMarket);
            RecalcContractSum();

            if (OnContractUpdate != null)
            {
                OnContractUpdate();
            }
            RaiseDataUpdate();
        }
        void HandleContracts()
        {
            // Runs once per day. The sum and the next delivery time are refreshed before serving.
            if (ctime >= nextContractDelivery)
            {
                RecalcContractSum();
                CalcNextContractDelivery();
                List<Contract> toFailContracts = new List<Contract>();
                List<Contract> toCompleteContracts = new List<Contract>();
                // Logistics left for today, lowered by each delivery.
                float log = (float)MaximumLogCapacity;
                foreach (var contract in contracts)
                {
                    if (contract.IsActive(ctime))
                    {
                        // A contract that cannot be served in full from storage and logistics
                        // fails outright. Contracts are served in list order, so with 500
                        // logistics two 300-unit contracts serve the first and fail the second.
                        if (CommodityStorage >= contract.DailyAmount && log >= contract.DailyAmount)
                        {
                            CommodityStorage -= contract.DailyAmount;
                            //charge balance
                            ModifyAccountBalance(ReportGroup.contractincome, contract.Revenue);
                            dailyContractsServed += contract.DailyAmount;
                            log -= contract.DailyAmount;
                        }
                        else
                        {
                            toFailContracts.Add(contract);
                        }
                    }
                    else if (ctime > contract.End)
                    {
                        // Inactive contracts past their End are completed; inactive ones that have
                        // not started yet are left alone.
                        toCompleteContracts.Add(contract);
                    }
                }
                // Failures and completions are gathered during the loop and applied afterwards,
                // since both remove from the contracts list being enumerated.
                if ((toFailContracts.Count > 0) || (toCompleteContracts.Count > 0))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("HandleContracts:");
                    if (toFailContracts.Count > 0)
                    {
                        sb.AppendLine("- Removing Failed contracts:");
                        foreach (var c in toFailContracts)
                        {
                            sb.AppendLine(c.ToString());
                        }
                    }
                    if (toCompleteContracts.Count > 0)
                    {
                        sb.AppendLine("- Removing Completed contracts:");
                        foreach (var c in toCompleteContracts)
                        {
                            sb.AppendLine(c.ToString());
                        }
                    }
                    GlobalTools.LogInfo(sb.ToString());


                    foreach (var c in toFailContracts)
                    {
                        FailContract(c);
                    }
                    foreach (var c in toCompleteContracts)
                    {
                        CompleteContract(c);
                    }
                    if (this.OnContractUpdate != null)
                    {
                        OnContractUpdate();
                    }
                }
            }
        }
        void RemoveContract(Contract c)
        {
            contracts.Remove(c);
            // The daily sum is recomputed at once, so ContractSum reflects the removal.
            RecalcContractSum();
        }
        /// <summary>
        /// The penalty is charged and market opinion drops 0.6 per rounded month: 90 days gives
        /// -1.8.
        /// </summary>
        public void FailContract(Contract c)
        {
            IssueUniqueEvent("np_contract_fail");
            RemoveContract(c);
            ContractActionMessage(c, ctime, (int)UrgencyString.DayGood, "msg_contractfailed", c.Penalty, "failed");
            ModifyAccountBalance(ReportGroup.contractpenalty, -c.Penalty);
            OpinionMod((float)Math.Round((c.DurationDays / 30F)) * -0.6F, Resource.opinionMarket);
        }
        /// <summary>
        /// Amounts of 10,000 a day or more count as big successes. Market opinion rises 0.2 per
        /// unrounded month: 45 days gives 0.3.
        /// </summary>
        public void CompleteContract(Contract c)
        {
            if (c.DailyAmount >= 10000)
            {
                IssueUniqueEvent("np_contract_bigsuccess");
            }
            else
            {
                IssueUniqueEvent("np_contract_success");
            }
            RemoveContract(c);
            float change = ((c.DurationDays / 30F) * 0.2F);
            OpinionMod(change, Resource.opinionMarket);
            ContractActionMessage(c, ctime, 2, "msg_contractcompleted", 0, "completed");
        }
        /// <summary>
        /// An active contract costs PenaltyCancelActive and 0.4 opinion per rounded month; before
        /// its start it costs PenaltyCancelBefore and 0.2 per month. Cancelling 60 days while
        /// active gives -0.8.
        /// </summary>
        public void CancelContract(Contract c)
        {
            RemoveContract(c);
            //Contract.penalty0 are non-canceable, so only 1 and 2 end here.
            float penalty = c.IsActive(ctime) ? c.PenaltyCancelActive : c.PenaltyCancelBefore;
            ContractActionMessage(c, ctime, 3, "msg_contractcanceled", penalty, "canceled");
            ModifyAccountBalance(ReportGroup.contractpenalty,-penalty);
            if (c.IsActive(ctime))
            {
                OpinionMod((float)Math.Round((c.DurationDays/30F)) * -0.4F,Resource.opinionMarket);
            } else
            {
                OpinionMod((float)Math.Round((c.DurationDays/30F)) * -0.2F, Resource.opinionMarket);
            }
            RaiseDataUpdate();
        }
        /// <summary>
        /// The message carries partner, formatted amount, unit and penalty for the text, with the
        /// raw amount in detaildata and the contract's ID as sender.
        /// </summary>
        void ContractActionMessage(Contract c, DateTime ctime, int prio, string msg, float penalty = 0, string detail = "")
        {
            var m = new Message(ctime, prio, msg, Message.Area.contract, 180);
            m.data = new object[] { c.PartnerName, 
                GlobalTools.nf(c.DailyAmount, "N0"), 
                c.Comm.UnitShort, 
                GlobalTools.nf(penalty,"N0") };
            m.detail = detail;
            m.detaildata = new object[] { c.DailyAmount };
            m.senderid = c.UniqueID;
            messages.AddMessage(ctime, m, true);
        }
        
        /// <summary>
        /// Only contracts active at ctime count, so a contract that has not started adds nothing
        /// yet.
        /// </summary>
        void RecalcContractSum()
        {
            contractSum = 0;
            foreach (var c in contracts)
            {
                if (c.IsActive(ctime))
                {
                    contractSum += c.DailyAmount;
                }
            }
        }
        #endregion

        #region unitaction
        /// <summary>
        /// Handles unit state callbacks. Breakdowns and destruction cost public and market opinion,
        /// and destruction also removes the unit. A detonation building's arrival evaluates the
        /// test drill, and a repair start charges RepairCost.
        /// </summary>
        protected virtual void HandleUnitAction(string act, SingleUnit sender, DateTime ctime, UnitState us)
        {
            switch (act)
            {
                case "breakdown":
                    UnitActionMessage(sender, ctime, (int)UrgencyString.DayGood, "msg_unitbreakdown", "breakdown");
                    OpinionMod(-0.4f, -0.4f, 0);
                    break;
                case "breakdownend":
                    UnitActionMessage(sender, ctime, 3, "msg_unitrepaired", "breakdownend");
                    break;
                case "repair":
                    UnitActionMessage(sender, ctime, 3, "msg_unitrepaircomplete", "repaircomplete");
                    break;
                case "destroy":
                    UnitActionMessage(sender, ctime, (int)UrgencyString.DayGood, "msg_unitdestroyed", "destroyed");
                    OpinionMod(-0.8f, -0.8f, 0);
                    DestroyUnit(sender);
                    break;
                case "removal":
                    RemoveObstacleFinally(sender, us);
                    break;
                case "UnitArrived":
                    if (sender is Building)
                    {
                        if (sender.MainProductionResource == Resource.detonation)
                        {
                            UnitArrivedDetonation(sender);
                        } else
                        {
                            UnitActionMessage(sender, ctime, 2, "msg_buildingarrived", "unitcomplete");
                        }
                    } else
                    {
                        UnitActionMessage(sender, ctime, 2, "msg_machinearrived", "unitcomplete");
                    }
                    break;
                case "repairstart":
                    ModifyAccountBalance(ReportGroup.specialcost, -sender.RepairCost);
                    break;
                default:
                    GlobalTools.LogWarning("Company.HandleUnitAction: Unit "+sender.Caption+" Issued currently unhandled Action " + act);
                    break;
            }
        }
        /// <summary>
        /// Buildings and machines post into different areas. With a detail key, the unit's type ID
        /// is attached for follow-up actions.
        /// </summary>
        void UnitActionMessage(SingleUnit sender, DateTime ctime, int prio, string msg, string detail = "")
        {
            Message m = new Message(ctime, prio, msg, sender is Building? Message.Area.building : Message.Area.machine, 180);
            m.data = new object[] { sender.Caption };
            m.senderid = sender.UniqueID;
            if (!string.IsNullOrEmpty(detail))
            {
                m.detail = detail;
                m.detaildata = new object[] { sender.UnitID };
            }
            messages.AddMessage(ctime, m, true);
        }
        #endregion
        #region unitmarket
        /// <summary>
        /// IDs come from NextUnitID and are never reused within a session.
        /// </summary>
        public void InsertUnit(SingleUnit adder)
        {//called by controller each day to push the unit DoLoad handled
                adder.UniqueID = NextUnitID++;
                units.Add(adder);
        }
        /// <summary>
        /// Prepare a new bought unit for adding it. executed immediateley after the buy command, user can still cancel
        /// </summary>
        /// <param name="newunit"></param>
        /// <param name="ctime"></param>
        /// <param name="adder"></param>
        public virtual void PrepareBuyUnit(SingleUnit newunit,DateTime ctime, out SingleUnit adder)
        {
            // Clones the template and schedules its arrival after the effective delivery time.
            // Nothing is charged or inserted until ConfirmBuyUnit, so dropping adder cancels the
            // purchase. After game over, adder is null.
            if (gameover)
            {
                adder = null;
                return;
            }
            adder = SingleUnit.Factory(newunit);
            float t = adder.EffectiveDeliveryTime(this);
            DateTime tfinished = ctime.AddDays(t);
            adder.AddState(new UnitState("delivery", tfinished, "UnitArrived", false, adder is Building ? "construction" : "delivery"),t);
            adder.OnHandleAction += HandleUnitAction;
        }
        /// <summary>
        /// Confirms that the unit will be bought, call after PrepareBuyUnit, will charge company balance
        /// </summary>
        /// <param name="newunit"></param>
        /// <param name="adder"></param>
        public virtual void ConfirmBuyUnit(SingleUnit newunit, SingleUnit adder)
        {
            // The template's price is charged. A state below 1 marks a used unit, which is taken
            // off the used market.
            float price = newunit.EffectivePrice(this);
            ModifyAccountBalance(adder is Building ? ReportGroup.buildingbuy : ReportGroup.machinebuy, -price);
            if (newunit.state < 1)
            {//used machine, remove
                um.RemoveUsedUnit(newunit);
            }
            InsertUnit(adder);
            RaiseDataUpdate();
        }
        /// <summary>
        /// Immediate Purchase of unit
        /// </summary>
        /// <param name="newunit">template</param>
        /// <param name="ctime">time of execution</param>
        public virtual void BuyUnit(SingleUnit newunit, DateTime ctime)
        {
            // Prepare and confirm in one step; the delivery state fires UnitArrived after t days,
            // labelled construction for buildings.
            if (gameover)
            {
                return;
            }
            SingleUnit adder = SingleUnit.Factory(newunit);
            float t = adder.EffectiveDeliveryTime(this);
            DateTime tfinished = ctime.AddDays(t);
            adder.AddState(new UnitState("delivery", tfinished, "UnitArrived", false, adder is Building ? "construction" : "delivery"),t);
            float price = newunit.EffectivePrice(this);
            ModifyAccountBalance(adder is Building ? ReportGroup.buildingbuy : ReportGroup.machinebuy, -price);
            adder.OnHandleAction += HandleUnitAction;
            if (newunit.state < 1)
            {//used machine, remove
                um.RemoveUsedUnit(newunit);
            } else
            {
                GlobalTools.LogInfo("Bought a new unit, no need to remove from used market");
            }
            InsertUnit(adder);
            RaiseDataUpdate();
        }
        /// <summary>
        /// buys a removal crane to take away that rockbarrier
        /// </summary>
        /// <param name="uniqueid"></param>
        /// <param name="newunit"></param>
        public virtual SingleUnit RemoveObstacle(string uniqueid, SingleUnit newunit)
        {//called by controller each day to push the unit DoLoad handled
            // The crane's state is named after the obstacle's ID, so RemoveObstacleFinally can
            // find the obstacle when the removal action fires.
            if (gameover)
            {
                return null;
            }
            SingleUnit adder = SingleUnit.Factory(newunit);
            float t = adder.EffectiveDeliveryTime(this);
            DateTime tfinished = ctime.AddDays(t);
            adder.AddState(new UnitState(uniqueid, tfinished, "removal", false, "removaloperation"),t);
            float price = newunit.EffectivePrice(this);
            ModifyAccountBalance(ReportGroup.specialcost, -price);
            adder.OnHandleAction += HandleUnitAction;
            InsertUnit(adder);
            RaiseDataUpdate();
            return (adder);
        }
        /// <summary>
        /// Keeps every obstacle except the one named by the state, reports the removal and destroys
        /// the crane.
        /// </summary>
        public virtual void RemoveObstacleFinally (SingleUnit remova, UnitState us)
        {
            int ix = 0;
            List<CompanySite.Obstacle> left = new List<CompanySite.Obstacle>();
            for (; ix < site.obstacles.Length; ix++)
            {
                if (site.obstacles[ix].UniqueID != us.Name)
                {
                    left.Add(site.obstacles[ix]);
                }
                else
                {
                    GlobalTools.LogInfo("Removing obstacle " + us.Name + " from Database");
                }
            }
            site.obstacles = left.ToArray();
            var m = new Message(ctime, 2, "msg_obstacleremoved", Message.Area.building, 180);
            m.senderid = remova.UniqueID;
            m.detail = "removeobstacle";
            m.detaildata = new object[] { us.Name };
            messages.AddMessage(ctime, m, true);
            DestroyUnit(remova);
        }

        /// <summary>
        /// -1 means no estimate (no depletion or no production) and 0 an exhausted reserve;
        /// otherwise 9,000 reserve at 100 per day gives 90.
        /// </summary>
        public virtual double DepletionDays
        {
            get
            {
                if (!GameScenario.active.DepletingReserve)
                {
                    return -1;
                }
                else if (Production <= 0)
                {
                    return -1;
                } 
                else if (site.CurrentReserve <= 0)
                {
                    return 0;
                } else
                {
                    return site.CurrentReserve / Production;
                }
                    
            }
        }

        /// <summary>
        /// The sale price may be negative; it is then booked as specialcost with the negative
        /// delta, which lowers the balance.
        /// </summary>
        public virtual void SellUnit(SingleUnit whichone)
        {
            if (gameover)
            {
                return;
            }
            if (!units.Contains(whichone))
            {
                throw new KeyNotFoundException("Unit to be sold cannot be found in units list!");
            }
            float price = whichone.SellPrice(this);
            if (price > 0)
            {
                ModifyAccountBalance(ReportGroup.specialincome, price);
            }
            else if (price < 0)
            {
                ModifyAccountBalance(ReportGroup.specialcost, price);
            }
            units.Remove(whichone);
            // Letting staff go costs public opinion at 0.4 per person: a unit needing 10 people
            // gives -4.
            int people = (int)Math.Round(whichone.Property[Resource.people]);
            if (people < 0)
            {
                OpinionMod(people * 0.4F, Resource.opinionPub);
            }
            // Only machines go back to the used market.
            if (!(whichone is Building))
            {
                um.AddUsedUnit(whichone); //only machines should be added, buildings cant.
            }
            if (whichone.placedModel != null)
            {
                whichone.placedModel.DestroyUnit();
            }
            RaiseDataUpdate();
        }
        /// <summary>
        /// Removes the unit without payment. Throws when the unit is not owned, which includes a
        /// second destroy of the same unit.
        /// </summary>
        public void DestroyUnit(SingleUnit whichone)
        {
            if (gameover)
            {
                return;
            }
            if (!units.Contains(whichone))
            {
                throw new KeyNotFoundException("Unit to be sold cannot be found in units list!");
            }
            units.Remove(whichone);
            if (whichone.placedModel != null)
            {
                whichone.placedModel.DestroyUnit();
            }
            RaiseDataUpdate();
        }
        /// <summary>
        /// Severity from duration in days: above 15 fatal, above 11 major, above 6 severe,
        /// otherwise minor. A duration of 8 gives severe (level 2), costing 0.8 public and 0.8
        /// market opinion and 1.6 government opinion.
        /// </summary>
        public void UnitAccident(DateTime ctime, SingleUnit accident, float duration, float damage)
        {
            int lvl = 1;
            if (duration > 15)
            {
                lvl = 4;
            } else if (duration > 11)
            {
                lvl = 3;
            } else if (duration > 6)
            {
                lvl = 2;
            }
            string levelstring = new string[] {"minor","severe","major","fatal"}[lvl - 1];
            // The unit stays in the accident state until the duration ends.
            accident.AddState(new UnitState("accident",ctime.AddDays(duration), "accident", false, "acc_"+levelstring),duration);
            Message m;
            if (accident is Building)
            {
                m = new Message(ctime, (int)UrgencyString.TooltipWarning, "msg_buildingaccident", Message.Area.safety, 180);
            }
            else
            {
                m = new Message(ctime, (int)UrgencyString.TooltipWarning, "msg_machineaccident", Message.Area.safety, 180);
            }
            m.data = new object[] { accident.CaptionKey, "acc_" + levelstring, duration};
            messages.AddMessage(ctime, m, true);
            // Damage is applied as a negative change, and only when positive.
            if (damage > 0)
            {
                accident.DamageUnit(-damage, ctime);
            }
            OpinionMod(lvl * -0.4F, lvl * -0.4F, duration * -0.2F);
            RaiseDataUpdate();
        }

        /// <summary>
        /// A unit fits when it belongs to the site's commodity or is marked general.
        /// </summary>
        public virtual bool UnitAllowed(SingleUnit checker)
        {
            return checker.CommodityID == site.CommodityID || checker.CommodityID == "general";
        }
        /// <summary>
        /// Samples known efficiency on a 5-unit grid inside a diamond of Manhattan radius range
        /// around the drill, skipping unknown cells (-1); range 10 checks x and z from -10 to 5.
        /// The average is shown as a percentage, 0.5 when nothing is known, and the drill unit is
        /// then destroyed.
        /// </summary>
        public void UnitArrivedDetonation(SingleUnit sender)
        {
            //update potential map
            float range = sender.MainProductionValue.val;
            site.AddProspectPosition(sender.position.x, sender.position.z, range);
            SingleUnit.Vector3 pos = sender.position;
            float eff = 0;
            int dist = 0;
            for (float x = -range; x < range; x += 5)
            {
                for (float z = -range; z < range; z += 5)
                {
                    if (System.Math.Abs(x) + System.Math.Abs(z) <= range)
                    {
                        float cureff = site.GetKnownEfficiencyAtPosition(pos.x + x, pos.z + z);
                        if (cureff != -1)
                        {
                            eff += cureff;
                            dist++;
                        }
                    }
                }
            }
            if (dist > 0)
            {
                eff = eff / dist;
            }
            else
            {
                eff = 0.5f;
            }
            Message m = new Message(ctime, 2, "msg_buildingtestdrill", Message.Area.building, 180);
            m.data = new object[] { GlobalTools.nf(eff, "P0") };
            m.senderid = sender.UniqueID;
            m.detail = "drilldone";
            messages.AddMessage(ctime, m, true);
            DestroyUnit(sender);
        }

        /// <summary>
        /// Replaces the market used for black-market prices.
        /// </summary>
        public void SetMarket(Market mx)
        {
            market = mx;
        }
        #endregion
        #region changeEvents
        /// <summary>
        /// Effects stay until ExpireTemporaryEffects finds them expired.
        /// </summary>
        public void AddTemporaryEffect(TemporaryEffect te)
        {
            GlobalTools.LogInfo("Adding Temporary Effect " + te.ToString() + " to company " + name);
            tempeffects.Add(te);
            RaiseDataUpdate();
        }
        void ExpireTemporaryEffects(DateTime ct, bool withupdate = true)
        {
            // The index only advances when nothing was removed, so the shifted next effect is
            // still checked.
            int ix = 0;
            bool rem = false;
            while (ix < tempeffects.Count)
            {
                if (tempeffects[ix].IsExpired(ct))
                {
                    rem = true;
                    tempeffects.RemoveAt(ix);
                } else
                {
                    ix++;
                }
            }
            if (rem && withupdate)
            {
                RaiseDataUpdate();
            }
        }

        /// <summary>
        /// Adds each effect's deviation from 1: multipliers 1.2 and 0.9 give 0.1, and no effects
        /// give 0.
        /// </summary>
        public float GetLocalMultiplier(Resource which)
        {
            float ret = 0;
            foreach (var te in tempeffects)
            {
                ret += (te.GetMultiplier(which) - 1); //accumulate deltas
            }
            return ret;
        }

        /// <summary>
        /// Only ModifyProduction effects for the requested resource are returned; other effect
        /// types never appear.
        /// </summary>
        public TemporaryEffect[] GetTemporaryEffects(Resource which)
        {
            List<TemporaryEffect> ret = new List<TemporaryEffect>();
            foreach (var te in tempeffects)
            {
                if (te is ModifyProduction)
                {
                    if ((te as ModifyProduction).which == which)
                    {
                        ret.Add(te);
                    }
                }
            }
            return ret.ToArray();
        }
        #endregion
    }
}
