/// <summary>
/// Builds a free game from menu switches. Start wires the create button, fills the goal switches
/// and hides the window; on create, CreateGameFromSettings loads the custom oil data file, installs
/// a new BaseScenario, optionally seeds the random generator, regenerates the market until the
/// price lies in the chosen band, randomizes the world map, and applies bank and starting-balance
/// presets before clearing the HQ's children. ApplyGameGoals then turns each goal switch set above
/// index 0 into a scenario target, and the game is passed to MainMenu. Switch values index the
/// static tables directly, so each table must have as many entries as its switch has elements.
/// </summary>
public class FreeGameControl : BaseWindow
{
	/// <summary>
	/// Index 0 of every goal table means no goal; FillGoal labels it accordingly and never formats
	/// its value.
	/// </summary>
	static float[] goalAccount = new float[] {
		0, 30000000f, 100000000f,  500000000f, 1000000000f,
	};

	static float[] goalStorage = new float[] {
		0, 100000f, 350000f,  750000f,
	};

	static int[] goalTime = new int[] {
		0, 2, 5, 10, 20, 50
	};

	static int[] goalFields = new int[] {
		0, 5, 10, 20, 45, 90
	};

	static int[] goalRegions = new int[] {
		0, 3, 5, 10, 15
	};

	struct Bankset
	{
		public float warning;
		public float shutdown;
		public int timeout;

		public void Apply(IndustryModel.Setup.BaseScenario sc)
		{
			sc.AccountBankWarning = warning;
			sc.AccountBankTimeout = timeout;
			sc.AccountBankShutdown = shutdown;
		}
	}

	/// <summary>
	/// Indexed by the bank switch: warning and shutdown balances plus a timeout in days; only
	/// indices 0 to 2 exist.
	/// </summary>
	static Bankset[] banksettings = new Bankset[] {
		new Bankset() { warning= -100000f, shutdown = -1000000f, timeout = 365 },
		new Bankset() { warning= 0f, shutdown = -500000f, timeout = 180 },
		new Bankset() { warning= 0f, shutdown = -100000f, timeout = 90 },
	};

	struct Assetset
	{
		public float account;
		public float storage;

		public void Apply(IndustryModel.Data.MainCompany cc)
		{
			cc.AccountBalance = account;
		}
	}

	/// <summary>
	/// Indexed by the resources switch, giving starting balances of 5, 3 or 1.5 million; the same
	/// index picks the market price band in RegenerateMarket.
	/// </summary>
	static Assetset[] assetsettings = new Assetset[] {
		new Assetset() { account = 5000000, storage = 0 },
		new Assetset() { account = 3000000, storage = 0 },
		new Assetset() { account = 1500000, storage = 0 },
	};

	protected override void Start()
	{
		base.Start();
		EventDelegate.Add(btCreate.onClick, OnCreateClick);

		InitSetup();
		InitGoals();

		this.Hide();
	}

	void OnLocalize()
	{
		DoFillGoals(goals);
		InitSetup();
	}

	static void FillGoal(UIMultiSwitch ms, string locatext, float[] vals)
	{
		string[] lst = new string[vals.Length];


		lst[0] = IndustryModel.Loca.Get("freegame_goal_none");
		if (string.IsNullOrEmpty(locatext))
		{
			for (int i = 1; i < vals.Length; i++)
			{
				lst[i] = IndustryModel.Tool.GlobalTools.nf(vals[i]); // try to keep up with dynamic number scaling
			}
		}
		else
		{
			float fact = 1f;

			// Credit goals are shown in millions, e.g. 30000000 is passed as 30.
			if (locatext == "freegame_goal_credits") fact = 1f / 1000000;

			for (int i = 1; i < vals.Length; i++)
			{
				lst[i] = IndustryModel.Loca.Get(locatext, new string[] { IndustryModel.Tool.GlobalTools.nf(vals[i] * fact) });
			}
		}


		ms.elements = lst;
		// Each switch defaults to the first real goal rather than to none.
		ms.SetCurrentValue(1, true);
	}

	static void FillGoal(UIMultiSwitch ms, string locatext, int[] vals)
	{
		string[] lst = new string[vals.Length];


		lst[0] = IndustryModel.Loca.Get("freegame_goal_none");
		if (string.IsNullOrEmpty(locatext))
		{
			for (int i = 1; i < vals.Length; i++)
			{
				lst[i] = IndustryModel.Tool.GlobalTools.nf(vals[i]); // try to keep up with dynamic number scaling
			}
		}
		else
		{
			for (int i = 1; i < vals.Length; i++)
			{
				lst[i] = IndustryModel.Loca.Get(locatext, new string[] {
					IndustryModel.Tool.GlobalTools.nf(vals[i])
				});
			}
		}


		ms.elements = lst;
		ms.SetCurrentValue(1, true);
	}

	[System.Serializable]
	public struct GoalUI
	{
		public UIMultiSwitch msGoalAccount;
		public UIMultiSwitch msGoalStorage;
		public UIMultiSwitch msGoalGametime;
		public UIMultiSwitch msGoalFields;
		public UIMultiSwitch msGoalRegions;
	}

	[System.Serializable]
	public struct SetupUI
	{
		public UIMultiSwitch msSetupResources;
		public UIMultiSwitch msSetupBank;
		public UIMultiSwitch msSetupDeposit;
		public UIMultiSwitch msSetupYield;
	}
	public SetupUI setup;
	public GoalUI goals;
	public UIButton btCreate;
	bool setupInitialized;
	private string[] commid;

	private void InitSetup()
	{
		// Only marks setup as done; Show calls it if Start has not run yet.
		setupInitialized = true;
	}

	public static void DoFillGoals(GoalUI ui)
	{
		FillGoal(ui.msGoalAccount, "freegame_goal_credits", goalAccount);
		FillGoal(ui.msGoalStorage, string.Empty, goalStorage);
		FillGoal(ui.msGoalGametime, "freegame_goal_gametime_dur", goalTime);
		FillGoal(ui.msGoalFields, "freegame_goal_fields_val", goalFields);
		FillGoal(ui.msGoalRegions, "freegame_goal_licences_val", goalRegions);
	}

	private void InitGoals()
	{
		DoFillGoals(goals);
	}

	static void RegenerateMarket(IndustryModel.Data.Game g, int tendency)
	{
		var comm = g.scenario.CurrentScenario.Commodity;
		float priceMin, priceMax;
		// Narrow price ranges keep the full range; wider ones are split into thirds, e.g. min 20
		// and bandwidth 120 give 100 up to max for tendency 0, 60 to 100 for 1 and 20 to 60 for
		// any other value.
		if (comm.pricePerUnit.Bandwidth < 40f)
		{
			priceMin = comm.pricePerUnit.min;
			priceMax = comm.pricePerUnit.max;
		}
		else if (tendency == 0)
		{
			priceMin = comm.pricePerUnit.min + (((comm.pricePerUnit.Bandwidth / 3) * 2));
			priceMax = comm.pricePerUnit.max;
		}
		else if (tendency == 1)
		{
			priceMin = comm.pricePerUnit.min + (((comm.pricePerUnit.Bandwidth / 3) * 1));
			priceMax = comm.pricePerUnit.min + (((comm.pricePerUnit.Bandwidth / 3) * 2));
		}
		else
		{
			priceMin = comm.pricePerUnit.min;
			priceMax = comm.pricePerUnit.min + (((comm.pricePerUnit.Bandwidth / 3) * 1));
		}
		var cs = new IndustryModel.Setup.Commodity[] { comm, IndustryModel.Setup.BaseGameData.inst.commodity["hq"] };
		// The market is rebuilt for the commodity and hq over 365 days, as many times as needed,
		// until the current price falls in the band.
		do
		{
			g.mc.InitMarket(cs, g.tc.CurrentTime, 365, new IndustryModel.Tool.Range(50f, 110f));
			//redo until we're in range
		} while (g.mc[comm.id].CurrentPrice > priceMax || g.mc[comm.id].CurrentPrice < priceMin);
	}

	static void GenerateWorldmap(IndustryModel.Data.Game g, int yieldset, int depositset)
	{
		float yieldVar;

		// Yield index 0 adds 2 and index 2 subtracts 2; deposit index 1 scales by 1.25 and 3 by
		// 0.75, all other indices keep the defaults.
		switch (yieldset)
		{
			default: yieldVar = 0f; break;
			case 0: yieldVar = 2f; break;
			case 2: yieldVar = -2f; break;
		}

		float depoVar;

		switch (depositset)
		{
			default: depoVar = 1f; break;
			case 1: depoVar = 1.25f; break;
			case 3: depoVar = 0.75f; break;
		}

		g.scenario.CurrentScenario.RandomizeWorldMap(IndustryModel.Setup.BaseGameData.inst, depoVar, yieldVar);
	}

	private void AssignCompanySite(IndustryModel.Data.Game g, string region)
	{
		IndustryModel.Data.Region rg;
		if (!g.scenario.CurrentScenario.worldmap.TryGetValue(region, out rg))
		{
			throw new System.Exception("Unknown world region " + region);
		}

		// The site is picked at random and the company name uses its 1-based position, e.g. index
		// 2 gives key region_X_field3.
		int retries = IndustryModel.Tool.GlobalTools.RandGen.Next(rg.sites.Length);

		var site = rg.sites[retries];

		g.CurrentCompany.AssignMapSite(site);

		g.CurrentCompany.name = IndustryModel.Loca.Get("region_" + region + "_field" + (retries + 1));
	}

	public static IndustryModel.Data.Game CreateGameFromSettings(int resources, int yield, int deposit, int bank, ulong seed = 0)
	{
		string scfile;
		{
			var ctype = "oil0";
			// Resolves to DataDir, a path separator and custom_oil0.igame.
			scfile = string.Format("{1}{2}custom_{0}.igame", ctype, IndustryModel.Tool.GlobalTools.DataDir, System.IO.Path.DirectorySeparatorChar);
			IndustryModel.GameControl.inst.Load(scfile, false, "custom");
		}
		var sc = new IndustryModel.Setup.BaseScenario();
		sc.CommodityID = "oil";
		var g = IndustryModel.GameControl.inst.game;
		// Any deposit choice above index 0 also makes reserves deplete.
		sc.DepletingReserve = (deposit > 0);
		g.IsFreeGame = true;
		g.scenario.CurrentScenario = sc;
		g.tc.CurrentTime = System.DateTime.Now;

		// A seed of 0 keeps the generator's current state; any other value makes generation
		// repeatable.
		if (seed != 0)
		{
			UnityEngine.Debug.Log("using fixed seed " + seed);
			IndustryModel.Tool.GlobalTools.RandGen.Seed = seed;
		}

		// Market and world map both draw from the shared random generator, so a fixed seed
		// reproduces them only while this order stays.
		RegenerateMarket(g, resources); //Gamedata is somewhat immutable.
		GenerateWorldmap(g, yield, deposit);
		banksettings[bank].Apply(sc);
		ApplyAssetSettings(g.HQ, resources);
		g.HQ.children.Clear(); //Don't start with children for now

		return g;
	}

	public static void ApplyAssetSettings(IndustryModel.Data.MainCompany mc, int resources)
	{
		assetsettings[resources].Apply(mc);
	}

	public static void ApplyGameGoals(IndustryModel.Data.Game g, GoalUI ggoals)
	{
		var sc = g.scenario.CurrentScenario;

		if (ggoals.msGoalAccount.Value > 0)
		{
			var acdata = new string[] { IndustryModel.Tool.GlobalTools.nf(goalAccount[ggoals.msGoalAccount.Value]) };
			sc.target.Add(new IndustryModel.Scenario.Balance(goalAccount[ggoals.msGoalAccount.Value], "freegame_sctarget_balance") { langdata = acdata });
		}

		if (ggoals.msGoalStorage.Value > 0)
		{
			var stdata = new string[] { IndustryModel.Tool.GlobalTools.nf(goalStorage[ggoals.msGoalStorage.Value]) };
			sc.target.Add(new IndustryModel.Scenario.Storage(goalStorage[ggoals.msGoalStorage.Value], "freegame_sctarget_storage") { langdata = stdata });
		}

		if (ggoals.msGoalGametime.Value > 0)
		{
			var gtdata = new string[] { goalTime[ggoals.msGoalGametime.Value].ToString() };
			sc.target.Add(new IndustryModel.Scenario.TimeElapsed(g.tc.CurrentTime.AddYears(goalTime[ggoals.msGoalGametime.Value]), "freegame_sctarget_survive") { langdata = gtdata });
		}

		if (ggoals.msGoalRegions.Value > 0)
		{
			var rcount = (float)goalRegions[ggoals.msGoalRegions.Value];
			var rdata = new string[] { rcount.ToString() };
			sc.target.Add(new IndustryModel.Scenario.RegionCount(rcount, "freegame_sctarget_regions") { langdata = rdata });
		}

		if (ggoals.msGoalFields.Value > 0)
		{
			var rcount = (float)goalFields[ggoals.msGoalFields.Value];
			var rdata = new string[] { rcount.ToString() };
			sc.target.Add(new IndustryModel.Scenario.FieldCount(rcount, "freegame_sctarget_fields") { langdata = rdata });
		}

		// With no goal chosen, a 999-year time target is added so the scenario always holds at
		// least one target.
		if (sc.target.Count == 0)
		{
			sc.target.Add(new IndustryModel.Scenario.TimeElapsed(g.tc.CurrentTime.AddYears(999), "scenario_custom_timeout_none"));
		}
	}

	private IndustryModel.Data.Game CreateScenarioFromSettings()
	{
		var gg = CreateGameFromSettings(setup.msSetupResources.Value,
			setup.msSetupYield.Value, 
			setup.msSetupDeposit.Value,
			setup.msSetupBank.Value);

		// apply Goals.
		ApplyGameGoals(gg, goals);
		return gg;
	}

	void OnCreateClick()
	{
		try
		{
			var gg = CreateScenarioFromSettings();
			this.Hide();
			MainMenu.i.LoadGameData(gg);
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogError("FGC: Failed to create game");
			UnityEngine.Debug.LogException(e);
			this.Hide();
		}
	}

	public override void Show()
	{
		if (!setupInitialized)
		{
			InitSetup();
		}

		base.Show();
	}
}
