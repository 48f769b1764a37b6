/*
 * Holds the whole saved game state (players, companies, scenario, time, markets, messages,
 * contracts, events and effects) and connects these parts after the XML deserializer has filled
 * them. OnLoaded resolves the local player and the HQ, and lets each subsystem finish loading in a
 * fixed order. It hooks AdvanceTime to the time control and registers each main company under its
 * player name for GetHQ. On every tick, main companies advance before the other companies. Shared
 * markets, contracts and events advance only outside a network game or on the server, while
 * messages and effects advance on every machine. Fields marked XmlIgnore, such as CurrentCompany
 * and HQ, are not saved and are rebuilt during loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IndustryModel.Scenario;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Data
{
    [Serializable]
    public class Game
    {
        /// <summary>
        /// Serialized participants; FindCurrentPlayer picks the local one by type, and in network
        /// games also by NetworkTools.PlayerName.
        /// </summary>
        public List<Player> players;
        /// <summary>
        /// Main companies and their children share this list; AdvanceTime walks it twice so that
        /// main companies run before the other companies on each tick.
        /// </summary>
        public List<Company> companies;

        public GameScenario scenario;

        public TimeControl tc;
        public MarketControl mc;
        public UnitMarket unitmarket;

        public MessageQueue globalmsg;
        public ContractMarket contractmarket;

        public EventControl econt;
        public EffectControl effect;
        
        // meta
        public string caption;

        /// <summary>
        /// Checked on every tick before CreateFunNewspaper runs. The constructor sets it false, and
        /// CreateFunNewspaper clears it once every fun key is already in the global queue.
        /// </summary>
        private bool FunNewspaperActive;
        /// <summary>
        /// Earliest in-game time for a fun message; OnLoaded sets it to 14 days after a scenario
        /// start.
        /// </summary>
        private DateTime FunNewspaperInitialDelay;

        /// <summary>
        /// Starts true. While true, OnLoadedData and OnLoaded stamp ScenarioStartTime, and OnLoaded
        /// also randomizes logos, sets the fun delay and initializes price thresholds.
        /// </summary>
        public bool IsScenarioStart;
        public bool IsFreeGame;
        public bool IsNetworkGame;
        public bool IsTutorial;

        /// <summary>
        /// A value of 0 makes OnLoaded call HQ.SumUpReporting once; OnLoaded then sets it to 1.
        /// </summary>
        public int FileVersion;
        public DateTime ScenarioStartTime;
        
        // transient data
        [XmlIgnore]
        public Company CurrentCompany { get; set; }

        [XmlIgnore]
        public MainCompany HQ { get; set; }
        
        [XmlIgnore]
        public Player CurrentPlayer { get; set; }

        /// <summary>
        /// Main companies keyed by PlayerName, filled in OnLoaded and read by GetHQ; Dictionary.Add
        /// throws on a duplicate player name.
        /// </summary>
        [XmlIgnore]
        private Dictionary<String, MainCompany> plhq;


        /// <summary>
        /// CreateFunNewspaper posts a new message only when the newest queued message is older than
        /// this many days.
        /// </summary>
        const float FunNewspaperInterval = 45.0f; //days

        /// <summary>
        /// Reads the price straight from the market entry for the id, with no null check.
        /// </summary>
        public float GetMarketPrice(string commodityid)
        {
            return mc[commodityid].CurrentPrice;
        }

        public string MainCommID 
        { 
            get {
                return "oil";
            }
        }

        /// <summary>
        /// Returns -1 when the market control or the main commodity's entry is missing.
        /// </summary>
        public float CurrentMainCommPrice
        {
            get
            {
                if (mc != null && mc[MainCommID] != null)
                    return mc[MainCommID].CurrentPrice;
                return -1f;
            }
        }

        /// <summary>
        /// The global queue gets DoExpire false, so CheckMessageExpiration never removes its
        /// messages and earlier fun keys stay visible to CreateFunNewspaper.
        /// </summary>
        public Game() { // before loading for serialize
            players = new List<Player>();
            companies = new List<Company>();
            scenario = new GameScenario();
            tc = new TimeControl();
            mc = new MarketControl();
            unitmarket = new UnitMarket();
            globalmsg = new MessageQueue();
            econt = new EventControl();
            effect = new EffectControl();
            globalmsg.DoExpire = false;
            FunNewspaperActive = false;
            IsScenarioStart = true;
            IsFreeGame = false;
            IsNetworkGame = false;
            IsTutorial = false;
            FileVersion = 0;
            plhq = new Dictionary<string, MainCompany>();
            contractmarket = new ContractMarket();
        }

        /// <summary>
        /// Uses the single player of type user if there is exactly one. In a network game without
        /// exactly one user, it matches network players by NetworkTools.PlayerName: with several
        /// matches it takes the first, and with none it falls back to players[0] and logs an error.
        /// </summary>
        private void FindCurrentPlayer()
        {
            // find current player -> type=user
            var users = from us in players where (us.type == PlayerType.user) select us;

            if (users.Count() != 1 && IsNetworkGame)
            {
                users = from us in players where (us.name == NetworkTools.PlayerName) && (us.type == PlayerType.network) select us;
                if (users.Count() != 1)
                {
                    if (users.Count() == 0)
                    {
                        GlobalTools.LogError("Error loading game, couldn't find network user of name \"" + NetworkTools.PlayerName + "\", falling back to first entry in playerlist");
                        CurrentPlayer = players[0];
                    }
                    else
                    {
                        GlobalTools.LogError("Error loading game, found " + users.Count() + " users of name \"" + NetworkTools.PlayerName + "\", using first");
                        CurrentPlayer = users.First();
                    }
                }
                else
                {
                    CurrentPlayer = users.First();
                }
            }
            else
            {
                // Outside a network game, when several users exist, the first one is used and a
                // warning is logged.
                if (users.Count() > 1)
                {
                    GlobalTools.LogWarning("Error loading game, found " + users.Count() + " \"user\"s, using first");
                }
                CurrentPlayer = users.First();
            }

            if (CurrentPlayer != null)
            {
                GlobalTools.LogInfo("Found CurrentPlayer to be " + CurrentPlayer.name + " (" + CurrentPlayer.type + ")");
            }
            else
            {
                GlobalTools.LogError("FAILED finding CurrentPlayer!");
            }
        }

        /// <summary>
        /// Lighter load pass. It resolves the player, lets each company and the unit market rebuild
        /// their data, and defaults CurrentCompany to the first company. HQ becomes the current
        /// company's parent, or the company itself if it is a MainCompany.
        /// </summary>
        public void OnLoadedData()
        {
            FindCurrentPlayer();

            if (IsScenarioStart)
            {
                ScenarioStartTime = tc.CurrentTime;
            }

            foreach (Company c in companies)
            {
                c.OnDataLoaded(this);
            }
            unitmarket.OnDataLoaded();
            if (CurrentCompany == null)
                CurrentCompany = companies.First();
            if (CurrentCompany != null && !(CurrentCompany is MainCompany))
                HQ = CurrentCompany.parent;
            else if (CurrentCompany is MainCompany)
                HQ = (MainCompany)CurrentCompany;
            // CurrentCompany becomes the first child of HQ. With none it stays the HQ, so that a
            // later OnLoaded, which no longer looks for owners, still finds a current company.
            if (HQ.children.Count > 0)
                CurrentCompany = HQ.children[0];
        }

        /// <summary>
        /// Full load pass. HQ must be resolved before SumUpReporting, SetMarket and SanityCheck
        /// run. CurrentCompany must already be set, because its site commodity is passed to
        /// mc.OnLoaded.
        /// </summary>
        public void OnLoaded()
        {
            FindCurrentPlayer();



            if (IsScenarioStart)
            {
                ScenarioStartTime = tc.CurrentTime;
            }

            foreach (Company c in companies)
            {
                c.OnLoaded(this);

            }


            if (CurrentCompany != null && !(CurrentCompany is MainCompany))
                HQ = CurrentCompany.parent;
            else if (CurrentCompany is MainCompany)
                HQ = (MainCompany)CurrentCompany;


            if (FileVersion == 0)
            {
                HQ.SumUpReporting();
            }

            mc.OnLoaded(tc.CurrentTime, CurrentCompany.site.commodity, globalmsg);
            // The HQ takes the market entry keyed "hq".
            HQ.SetMarket(mc["hq"]);
            HQ.SanityCheck();

            // While the scenario's fixed-trend period lasts, the trend is forced; AdvanceTime
            // passes the same comparison to UpdateMarkets.
            if (tc.CurrentTime < scenario.FixedTrendUntil)
            {
                mc.ForceTrend(scenario.FixedTrend);
            }

            unitmarket.OnLoaded(tc.CurrentTime);
            contractmarket.OnLoaded(this);
            scenario.OnLoaded(this);
            econt.OnLoaded(this);
            effect.OnLoaded(this);

            // In a single-player game only the local HQ gets a random logo; in a network game
            // every main company gets one.
            if (IsScenarioStart)
            {
                if (!IsNetworkGame)
                    HQ.logo.RandomizeLogo(10, 15); // generate Random Logo
                else
                {
                    // do for all
                    foreach (Company c in companies)
                    {
                        if (c is MainCompany)
                            (c as MainCompany).logo.RandomizeLogo(10, 15);
                    }
                }

                FunNewspaperInitialDelay = tc.CurrentTime.AddDays(14);

                mc.InitPriceThres(scenario.CurrentScenario.PriceThres);
            }

            // From here on, each TimeControl update calls AdvanceTime.
            tc.OnUpdateTime += new TimeControl.DeltaCall(AdvanceTime);

            foreach (Company c in companies)
            {
                if (c is MainCompany)
                {
                    GlobalTools.LogInfo("Game: Adding MainCompany " + c.name + " as MC of user " + c.PlayerName);
                    // Only main companies are registered per player name; the other companies
                    // validate their map site. The PR split is fitted to the opinion points now
                    // that all children are registered.
                    plhq.Add(c.PlayerName, c as MainCompany);
                    // Each main company reapplies its own three PR values through SetPR.
                    c.SetPR(c.PRPublic, c.PRMarket, c.PRGov);
                }
                else
                {
                    c.CheckMapsite(this);
                }
            }

            // CurrentCompany ends up as the HQ's first child, or null when the HQ has no children.
            if (HQ.children.Count > 0)
                CurrentCompany = HQ.children[0];
            else
                CurrentCompany = null;

            FileVersion = 1;
            
        }

        /// <summary>
        /// Two passes over companies: active main companies first, then active non-main companies,
        /// each given the delta and this game.
        /// </summary>
        private void AdvanceTime(float delta)
        {
            foreach (Company c in companies)
            {
                if (c.active && c is MainCompany)
                    c.AdvanceTime(delta, this);
            }

            foreach (Company c in companies)
            {
                if (c.active && !(c is MainCompany))
                    c.AdvanceTime(delta, this);
            }
            // Tests NetworkTools.IsNetworkGame, not this object's IsNetworkGame field, so that the
            // market, contract and event state is stepped only on the server or in a local game.
            if (!NetworkTools.IsNetworkGame || NetworkTools.IsServer)
            {
                mc.UpdateMarkets(tc.CurrentTime, (tc.CurrentTime < scenario.FixedTrendUntil));

                unitmarket.Update(tc.CurrentTime);
                contractmarket.Update(this);
                econt.Update(tc.CurrentTime);
            }
            globalmsg.Update(tc.CurrentTime);
            effect.Update(tc.CurrentTime);
            if (FunNewspaperActive)
            {
                CreateFunNewspaper(tc.CurrentTime);
            }
            
        }

        /// <summary>
        /// Queued under the message's own date, so a future-dated message waits in futurequeue
        /// until MessageQueue.Update reaches that date.
        /// </summary>
        internal void BroadcastMessage(Message message)
        {
            globalmsg.AddMessage(message.date, message);
        }

        /// <summary>
        /// Compares names case-insensitively. Keeping the same name returns true, but renaming to
        /// "ACME" fails if another company is called "acme".
        /// </summary>
        public bool ConfirmCompanynameUnique(Company c, string newname)
        {
            if (c.name == newname)
                return true;
            string t = newname.ToLower();
            foreach (Company e in companies)
                if (e != c && e.name.ToLower() == t)
                    return false;
            return true;
        }


        /// <summary>
        /// Posts at most one random, not yet queued fun message per call. It requires the queue to
        /// be quiet for FunNewspaperInterval days, nothing pending in futurequeue, and the initial
        /// delay to have passed.
        /// </summary>
        internal void CreateFunNewspaper(DateTime tc)
        {
            // queue[0] is the newest message because AddMessage inserts at the front.
            if (globalmsg.queue.Count == 0 || globalmsg.queue[0].date.AddDays(FunNewspaperInterval) < tc)
            {

                if (globalmsg.futurequeue.Count == 0 && tc >= FunNewspaperInitialDelay)
                {
                    string cpref = BaseGameData.inst.gs.FunNewspaperPrefix;
                    int cnt = BaseGameData.inst.gs.FunNewspaperCount;
                    // create new fun message
                    Dictionary<string,string> funmessages = new Dictionary<string,string>(cnt);
                    string[] adds = {"fun-1","fun-5","fun-4","fun-2","fun-3","fun-3","fun-6","fun-7"};
                    // Keys prefix+1 to prefix+cnt take their detail from adds in order.
                    for (int i=1; i <= cnt; i++) {
                        funmessages.Add(cpref + i, adds[i-1]);
                    }
                    // Keys prefix+9 to prefix+40 map to "fun-" plus one less, for example prefix+9
                    // maps to "fun-8".
                    for (int i=9; i <= 40; i++) {
                        funmessages.Add(cpref + i, "fun-" + (i-1));
                    }
                    // Drops every key already in the queue, so a fun message repeats only after it
                    // has left the queue.
                    for (int i = 0; i < globalmsg.queue.Count; i++)
                    {
                        if (globalmsg.queue[i].langkey.StartsWith(cpref))
                        {
                            funmessages.Remove(globalmsg.queue[i].langkey);
                        }
                    }
                    if (funmessages.Count == 0)
                    {
                        FunNewspaperActive = false;
                        return;
                    }

                    int wh = GlobalTools.RandGen.Next(funmessages.Count);
                    List<string> keylist = new List<string>();
                    keylist.AddRange(funmessages.Keys);
                    Message m = new Message(tc, 1, keylist[wh], Message.Area.newsfun, 180);
                    // If the localized text has a {0} placeholder, it is filled with a random
                    // company's name.
                    if (Loca.Get(m.langkey).Contains("{0}"))
                    {
                        m.data = new object[] { companies[GlobalTools.RandGen.Next(companies.Count)].name };
                    }
                    m.detail = funmessages[keylist[wh]];
                    globalmsg.AddMessage(tc, m);
                }
            }
        }

        /// <summary>
        /// For an unknown player name, logs an error and returns the first registered main company.
        /// </summary>
        public MainCompany GetHQ(string playername)
        {
            MainCompany mc;
            if (!plhq.TryGetValue(playername, out mc))
            {
                var first = plhq.First();
                GlobalTools.logError("Didn't find HQ for player '" + playername + "', returning first entry of User " + first.Key);
                mc = first.Value;
            }
            return mc;
        }



    }

    [Serializable]
    public class Player
    {
        public string name;
        public PlayerType type;

        /// <summary>
        /// XmlSerializer keeps these defaults for missing elements, so a saved player with no type
        /// element loads as a user.
        /// </summary>
        public Player()
        {
            name = "none";
            type = PlayerType.user;
        }
    }
}
