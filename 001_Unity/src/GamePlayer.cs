using System;
using UnityEngine.Networking;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Scenario;
using Unity;

/// <summary>
/// A player of a running network game. It sits on the player's lobby object and joins the game in
/// EnterGame. The server moves every player through the GameState steps; the RPCs that the network
/// manager calls on the host's player carry the shared contracts, events, market and time to all
/// clients. CallCmd*/CallRpc* and Network* stand for what the UNET weaver generates: one process is
/// host and client, so a command runs its body here, as does an RPC, with the payloads that have a
/// generated serialiser written and read back through it.
/// </summary>
public class GamePlayer : NetworkBehaviour
{
	/// <summary>
	/// In order: still in the lobby, game scene loaded, choosing the start position, loading the
	/// first field, field loaded and waiting for the others, playing, and the two ends.
	/// </summary>
	public enum GameState
	{
		lobby, gameloaded, startpos, loadfield, startposready, play, gameoverwon, gameoverout
	}

	/// <summary>
	/// A company logo on the wire, field for field a Logo.
	/// </summary>
	public struct NetLogo
	{
		public string part1;
		public int part1col;
		public string part2;
		public int part2col;
		public string part3;
		public int part3col;
		public int bgcol;

		public NetLogo(Logo l)
		{
			part1 = l.part1;
			part1col = l.part1col;
			part2 = l.part2;
			part2col = l.part2col;
			part3 = l.part3;
			part3col = l.part3col;
			bgcol = l.bgcol;
		}

		public Logo ToLogo()
		{
			Logo l = new Logo();
			l.part1 = part1;
			l.part1col = part1col;
			l.part2 = part2;
			l.part2col = part2col;
			l.part3 = part3;
			l.part3col = part3col;
			l.bgcol = bgcol;
			return l;
		}
	}

	/// <summary>
	/// One target of the player's company: done, and its current value.
	/// </summary>
	public struct NetTargetState
	{
		public bool done;
		public float state;
	}

	public class SyncListTargetState : SyncListStruct<NetTargetState>
	{
		public override void SerializeItem(NetworkWriter writer, NetTargetState item)
		{
			GeneratedNetworkCode._WriteNetTargetState_GamePlayer(writer, item);
		}

		public override NetTargetState DeserializeItem(NetworkReader reader)
		{
			return GeneratedNetworkCode._ReadNetTargetState_GamePlayer(reader);
		}
	}

	/// <summary>
	/// A game event on the wire: the base event, its regions, its end and the values of its
	/// prepared effects.
	/// </summary>
	public struct NetGameEvent
	{
		/// <summary>
		/// An effect's values, field for field an AbstractEffect.InternalNetEffect.
		/// </summary>
		public struct NetEffect
		{
			public float value;
			public long ival;

			public NetEffect(AbstractEffect.InternalNetEffect ne)
			{
				value = ne.value;
				ival = ne.ival;
			}

			public AbstractEffect.InternalNetEffect ToInternal()
			{
				AbstractEffect.InternalNetEffect ne;
				ne.value = value;
				ne.ival = ival;
				return ne;
			}
		}

		public string bid;
		public string[] actualArea;
		public long enddate;
		public NetEffect[] effectData;

		public NetGameEvent(GameEvent ge)
		{
			bid = ge.bid;
			actualArea = ge.actualArea.ToArray();
			enddate = ge.syncend.Ticks;
			effectData = new NetEffect[ge.actualEffect.Count];
			for(int i = 0; i < effectData.Length; i++)
				effectData[i] = new NetEffect(ge.actualEffect[i].NetSerialize());
		}

		/// <summary>
		/// The event again, dated ctime: its effects are prepared from the base event and take the
		/// sender's values.
		/// </summary>
		public GameEvent ToGameEvent(DateTime ctime)
		{
			GameEvent ge = new GameEvent();
			ge.bid = bid;
			ge.date = ctime;
			ge.syncend = new DateTime(enddate);
			ge.actualArea.AddRange(actualArea);
			ge.InitializeEffects();
			for(int i = 0; i < effectData.Length && i < ge.actualEffect.Count; i++)
				ge.actualEffect[i].NetDeserialize(effectData[i].ToInternal());
			return ge;
		}
	}

	/// <summary>
	/// A contract offer on the wire, field for field a Contract (its start as ticks).
	/// </summary>
	public struct NetContract
	{
		public float dailyAmount;
		public long start;
		public float durationDays;
		public float pricePerUnit;
		public float failPenalty;
		public string partner;
		public string suffix;
		public float opthres;
		public string commid;
		public int level;
		public int uid;

		public NetContract(Contract c)
		{
			dailyAmount = c.dailyAmount;
			start = c.start.Ticks;
			durationDays = c.durationDays;
			pricePerUnit = c.pricePerUnit;
			failPenalty = c.failPenalty;
			partner = c.partner;
			suffix = c.suffix;
			opthres = c.opthres;
			commid = c.commid;
			level = c.level;
			uid = c.UniqueID;
		}

		public Contract ToContract()
		{
			Contract c = new Contract();
			c.dailyAmount = dailyAmount;
			c.start = new DateTime(start);
			c.durationDays = durationDays;
			c.pricePerUnit = pricePerUnit;
			c.failPenalty = failPenalty;
			c.partner = partner;
			c.suffix = suffix;
			c.opthres = opthres;
			c.commid = commid;
			c.level = level;
			c.UniqueID = uid;
			c.endDate = c.start.AddDays(durationDays);
			return c;
		}
	}

	[SyncVar]
	public GameState state;
	[SyncVar]
	public double companyValue;
	public SyncListTargetState targetState = new SyncListTargetState();

	public event Action CompanyValueChanged;
	public event Action CompanyNameChanged;
	public event Action CompanyLogoChanged;
	public event Action CompanyTargetstateChanged;
	public event Action GamestateChanged;
	public event Action RemoveGameplayer;

	/// <summary>
	/// The answers the local player waits for.
	/// </summary>
	Action<bool> contractResult;
	Action<bool> siteResult;

	public string PlayerName
	{
		get { return GetComponent<LobbyPlayer>().PlayerName; }
	}

	public MainCompany MainComp
	{
		get { return GameControl.inst.game.GetHQ(PlayerName); }
	}

	public int TargetDoneCount
	{
		get
		{
			int cnt = 0;
			for(int i = 0; i < targetState.Count; i++)
			{
				if(targetState[i].done)
					cnt++;
			}
			return cnt;
		}
	}

	public GameState Networkstate
	{
		get { return state; }
		set
		{
			GameState old = state;
			SetSyncVar(value, ref state, 1u);
			if(old != value)
				OnStateChanged();
		}
	}

	public double NetworkcompanyValue
	{
		get { return companyValue; }
		set
		{
			SetSyncVar(value, ref companyValue, 2u);
			if(CompanyValueChanged != null)
				CompanyValueChanged();
		}
	}

	void Awake()
	{
		targetState.Callback = OnTargetStateChanged;
	}

	/// <summary>
	/// Called on every copy of every player once this client has loaded the game; the local
	/// player then tells the server.
	/// </summary>
	public void EnterGame()
	{
		DormeZaNetworkManager.inst.RegisterPlayer(this);
		if(isLocalPlayer)
		{
			DormeZaNetworkManager.MyPlayer = this;
			CallCmdGameLoaded();
		}
	}

	/// <summary>
	/// The local player starts playing with the others; when another player drops out, this one may
	/// be the last left.
	/// </summary>
	void OnStateChanged()
	{
		if(GamestateChanged != null)
			GamestateChanged();
		if(isLocalPlayer)
		{
			if(state == GameState.play)
			{
				DormeZaNetworkManager.inst.StartPlayLocalGame();
			}
		}
		else if(state == GameState.gameoverout && DormeZaNetworkManager.MyPlayer != null && !GameOverControl.inst.gameover)
		{
			DormeZaNetworkManager.inst.CheckSoleSurvivorVictory();
		}
	}

	void OnTargetStateChanged(SyncList<NetTargetState>.Operation op, int index)
	{
		if(CompanyTargetstateChanged != null)
			CompanyTargetstateChanged();
	}

	public override void OnNetworkDestroy()
	{
		if(RemoveGameplayer != null)
			RemoveGameplayer();
		if(state != GameState.lobby && DormeZaNetworkManager.inst != null)
			DormeZaNetworkManager.inst.RemovePlayer(this);
	}

	#region local player

	public void ClaimStartpos(string region, int siteid)
	{
		CallCmdClaimStartpos(region, siteid);
	}

	/// <summary>
	/// The site is paid for already; result tells whether the server gave it to this player.
	/// </summary>
	public void BuySite(string region, int siteid, Action<bool> result)
	{
		siteResult = result;
		CallCmdBuySite(region, siteid);
	}

	public void AcceptContract(int uid, Action<bool> result)
	{
		contractResult = result;
		CallCmdAcceptContract(uid);
	}

	public void SetCompanyValue(double v)
	{
		CallCmdSetCompanyValue(v);
	}

	public void UpdateTargetState()
	{
		MainCompany mc = MainComp;
		NetTargetState[] ts = new NetTargetState[mc.targets.Count];
		for(int i = 0; i < ts.Length; i++)
		{
			Target t = mc.targets[i];
			ts[i].done = t.State == TargetState.Done;
			ts[i].state = t.GetDetailsValue(mc, TimeController.inst.CurrentTime);
		}
		CallCmdUpdateTargetState(ts);
	}

	public void SetCompanyCoredata()
	{
		MainCompany mc = MainComp;
		CallCmdSetCompanyCoredata(mc.name, new NetLogo(mc.logo));
	}

	public void GameoverIWin(GameOverInfo i)
	{
		CallCmdGameover(true);
	}

	public void GameoverILose(GameOverInfo i)
	{
		CallCmdGameover(false);
	}

	#endregion

	#region commands

	/// <summary>
	/// The game starts once every lobby player has loaded it.
	/// </summary>
	[Command]
	void CmdGameLoaded()
	{
		Networkstate = GameState.gameloaded;
		DormeZaNetworkManager nm = DormeZaNetworkManager.inst;
		if(nm.players.Count < nm.lobbyPlayers.Count)
			return;
		foreach(GamePlayer gp in nm.players)
		{
			if(gp.state != GameState.gameloaded)
				return;
		}
		nm.InitializeGame();
	}

	[Command]
	void CmdInitialize()
	{
		Networkstate = GameState.startpos;
	}

	/// <summary>
	/// A site still free becomes this player's start position, once.
	/// </summary>
	[Command]
	void CmdClaimStartpos(string region, int siteid)
	{
		bool ok = state == GameState.startpos && !GetSite(region, siteid).occupied;
		if(ok)
			Networkstate = GameState.loadfield;
		CallRpcStartposResult(region, siteid, ok);
	}

	[Command]
	void CmdFirstSceneLoaded()
	{
		Networkstate = GameState.startposready;
		DormeZaNetworkManager.inst.CheckPlayersReady();
	}

	[Command]
	void CmdBuySite(string region, int siteid)
	{
		CallRpcBuySiteResult(region, siteid, !GetSite(region, siteid).occupied);
	}

	/// <summary>
	/// A contract still on offer is taken off the market for this player.
	/// </summary>
	[Command]
	void CmdAcceptContract(int uid)
	{
		ContractMarket cm = GameControl.inst.game.contractmarket;
		bool ok = cm.contracts.Exists((Contract c) => c.UniqueID == uid);
		if(ok)
			cm.RemoveContract(uid);
		CallRpcAcceptContractResult(ok);
	}

	[Command]
	void CmdSetCompanyValue(double v)
	{
		NetworkcompanyValue = v;
	}

	[Command]
	void CmdUpdateTargetState(NetTargetState[] ts)
	{
		if(targetState.Count != ts.Length)
		{
			targetState.Clear();
			foreach(NetTargetState t in ts)
				targetState.Add(t);
		}
		else
		{
			for(int i = 0; i < ts.Length; i++)
				targetState[i] = ts[i];
		}
	}

	[Command]
	void CmdSetCompanyCoredata(string name, NetLogo logo)
	{
		CallRpcSetCompanyCoredata(name, logo);
	}

	[Command]
	void CmdGameover(bool won)
	{
		if(won)
		{
			Networkstate = GameState.gameoverwon;
			DormeZaNetworkManager.inst.PlayerWins(this);
		}
		else
		{
			Networkstate = GameState.gameoverout;
		}
	}

	#endregion

	#region client rpcs

	/// <summary>
	/// A confirmed start is taken on every copy; the local player then goes to its first field.
	/// </summary>
	[ClientRpc]
	void RpcStartposResult(string region, int siteid, bool ok)
	{
		if(ok)
		{
			WindowMCP.inst.regwin.ConfirmOwnSite(region, siteid, PlayerName);
			if(isLocalPlayer)
			{
				MCP.i.DeactivateFreegameStartmode();
				MCP.i.SetCurrentCompany(MainComp.children[0], true);
			}
		}
		else if(isLocalPlayer)
			Dialog.Show("dialog_errorexecuting");
	}

	[ClientRpc]
	void RpcBuySiteResult(string region, int siteid, bool ok)
	{
		if(ok)
			MainComp.ClaimSite(GameControl.inst.game, GetSite(region, siteid), Loca.Get("region_" + region + "_field" + (siteid + 1)));
		if(isLocalPlayer && siteResult != null)
		{
			Action<bool> r = siteResult;
			siteResult = null;
			r(ok);
		}
	}

	[ClientRpc]
	void RpcAcceptContractResult(bool ok)
	{
		if(isLocalPlayer && contractResult != null)
		{
			Action<bool> r = contractResult;
			contractResult = null;
			r(ok);
		}
	}

	[ClientRpc]
	void RpcSetCompanyCoredata(string name, NetLogo logo)
	{
		MainCompany mc = MainComp;
		mc.name = name;
		mc.logo.copyFrom(logo.ToLogo());
		if(CompanyNameChanged != null)
			CompanyNameChanged();
		if(CompanyLogoChanged != null)
			CompanyLogoChanged();
	}

	[ClientRpc]
	void RpcGameover()
	{
		if(isLocalPlayer && !GameOverControl.inst.gameover)
			MainComp.NetworkedGameover(false);
	}

	[ClientRpc]
	void RpcUpdateGameSpeed(float s)
	{
		TimeController.inst.ApplyNetworkSpeed(s);
	}

	// The server's own game made these changes itself; the RPCs below only bring them to the
	// other clients.

	[ClientRpc]
	void RpcAddMultipleContracts(NetContract[] c)
	{
		if(isServer)
			return;
		ContractMarket cm = GameControl.inst.game.contractmarket;
		foreach(NetContract nc in c)
			cm.AddContract(nc.ToContract(), false);
		cm.ContractUpdated();
	}

	[ClientRpc]
	void RpcAddContract(NetContract c)
	{
		if(isServer)
			return;
		GameControl.inst.game.contractmarket.AddContract(c.ToContract(), true);
	}

	[ClientRpc]
	void RpcRemoveContract(int id)
	{
		if(isServer)
			return;
		GameControl.inst.game.contractmarket.RemoveContract(id);
	}

	[ClientRpc]
	void RpcUpdateMainMarket(float price, float demand)
	{
		if(isServer)
			return;
		Game g = GameControl.inst.game;
		g.mc[g.MainCommID].UpdateMarketExternal(g.tc.CurrentTime, price, demand);
	}

	[ClientRpc]
	void RpcTimePing(long ticks)
	{
		if(isServer)
			return;
		TimeController.inst.SyncServerTime(new DateTime(ticks));
	}

	/// <summary>
	/// The server hands its new events to every client, itself included.
	/// </summary>
	[ClientRpc]
	void RpcNewEvent(NetGameEvent e)
	{
		Game g = GameControl.inst.game;
		DateTime now = g.tc.CurrentTime;
		g.econt.AddNewEvent(now, e.ToGameEvent(now));
	}

	#endregion

	MapSite GetSite(string region, int siteid)
	{
		return GameControl.inst.game.scenario.worldmap[region].sites[siteid];
	}

	#region generated network code

	public void CallCmdGameLoaded()
	{
		CmdGameLoaded();
	}

	public void CallCmdInitialize()
	{
		CmdInitialize();
	}

	public void CallCmdClaimStartpos(string region, int siteid)
	{
		CmdClaimStartpos(region, siteid);
	}

	public void CallCmdFirstSceneLoaded()
	{
		CmdFirstSceneLoaded();
	}

	public void CallCmdBuySite(string region, int siteid)
	{
		CmdBuySite(region, siteid);
	}

	public void CallCmdAcceptContract(int uid)
	{
		CmdAcceptContract(uid);
	}

	public void CallCmdSetCompanyValue(double v)
	{
		CmdSetCompanyValue(v);
	}

	public void CallCmdUpdateTargetState(NetTargetState[] ts)
	{
		NetworkWriter writer = new NetworkWriter();
		GeneratedNetworkCode._WriteArrayNetTargetState_None(writer, ts);
		CmdUpdateTargetState(GeneratedNetworkCode._ReadArrayNetTargetState_None(new NetworkReader(writer)));
	}

	public void CallCmdSetCompanyCoredata(string name, NetLogo logo)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(name);
		GeneratedNetworkCode._WriteNetLogo_GamePlayer(writer, logo);
		NetworkReader reader = new NetworkReader(writer);
		CmdSetCompanyCoredata(reader.ReadString(), GeneratedNetworkCode._ReadNetLogo_GamePlayer(reader));
	}

	public void CallCmdGameover(bool won)
	{
		CmdGameover(won);
	}

	public void CallRpcStartposResult(string region, int siteid, bool ok)
	{
		RpcStartposResult(region, siteid, ok);
	}

	public void CallRpcBuySiteResult(string region, int siteid, bool ok)
	{
		RpcBuySiteResult(region, siteid, ok);
	}

	public void CallRpcAcceptContractResult(bool ok)
	{
		RpcAcceptContractResult(ok);
	}

	public void CallRpcSetCompanyCoredata(string name, NetLogo logo)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(name);
		GeneratedNetworkCode._WriteNetLogo_GamePlayer(writer, logo);
		NetworkReader reader = new NetworkReader(writer);
		RpcSetCompanyCoredata(reader.ReadString(), GeneratedNetworkCode._ReadNetLogo_GamePlayer(reader));
	}

	public void CallRpcGameover()
	{
		RpcGameover();
	}

	public void CallRpcUpdateGameSpeed(float s)
	{
		RpcUpdateGameSpeed(s);
	}

	public void CallRpcAddMultipleContracts(NetContract[] c)
	{
		NetworkWriter writer = new NetworkWriter();
		GeneratedNetworkCode._WriteArrayNetContract_None(writer, c);
		RpcAddMultipleContracts(GeneratedNetworkCode._ReadArrayNetContract_None(new NetworkReader(writer)));
	}

	public void CallRpcAddContract(NetContract c)
	{
		NetworkWriter writer = new NetworkWriter();
		GeneratedNetworkCode._WriteNetContract_GamePlayer(writer, c);
		RpcAddContract(GeneratedNetworkCode._ReadNetContract_GamePlayer(new NetworkReader(writer)));
	}

	public void CallRpcRemoveContract(int id)
	{
		RpcRemoveContract(id);
	}

	public void CallRpcUpdateMainMarket(float price, float demand)
	{
		RpcUpdateMainMarket(price, demand);
	}

	public void CallRpcTimePing(long ticks)
	{
		RpcTimePing(ticks);
	}

	public void CallRpcNewEvent(NetGameEvent e)
	{
		NetworkWriter writer = new NetworkWriter();
		GeneratedNetworkCode._WriteNetGameEvent_GamePlayer(writer, e);
		RpcNewEvent(GeneratedNetworkCode._ReadNetGameEvent_GamePlayer(new NetworkReader(writer)));
	}

	#endregion
}
