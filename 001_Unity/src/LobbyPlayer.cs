using System.Collections.Generic;
using UnityEngine.Networking;
using IndustryModel.Data;
using IndustryModel.Tool;
using Unity;

/// <summary>
/// A player in the network lobby. The server keeps its name (unique in the lobby) and readiness;
/// the host's player carries the game settings and the start to all clients. The object outlives
/// the change to the game scene, where the GamePlayer beside it takes over.
/// </summary>
public class LobbyPlayer : NetworkBehaviour
{
	/// <summary>
	/// The lobby's setup switches: resources, bank, deposit and yield, and the game type (0, the
	/// one custom game).
	/// </summary>
	public struct GameSetup
	{
		public int res;
		public int bank;
		public int deposit;
		public int yield;
		public int gametype;
	}

	/// <summary>
	/// The lobby's goal switches, as in the free game.
	/// </summary>
	public struct GameGoals
	{
		public int account;
		public int storage;
		public int gametime;
		public int fields;
		public int regions;
	}

	[SyncVar]
	public string PlayerName = string.Empty;
	[SyncVar]
	public bool Ready;

	public string NetworkPlayerName
	{
		get { return PlayerName; }
		set
		{
			SetSyncVar(value, ref PlayerName, 1u);
			if(isLocalPlayer)
				DormeZaNetworkManager.inst.playername = PlayerName;
			UpdateLobby();
		}
	}

	public bool NetworkReady
	{
		get { return Ready; }
		set
		{
			SetSyncVar(value, ref Ready, 2u);
			UpdateLobby();
		}
	}

	/// <summary>
	/// A new player gets the host's game settings; the local one asks for its name.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		DormeZaNetworkManager.inst.RegisterPlayer(this);
		if(isLocalPlayer)
		{
			DormeZaNetworkManager.MyLobby = this;
			CallCmdSetPlayerName(DormeZaNetworkManager.inst.playername);
		}
		if(isServer && NetworkCreateWindow._i != null)
			NetworkCreateWindow._i.SendGameSettings();
		UpdateLobby();
	}

	public override void OnNetworkDestroy()
	{
		if(DormeZaNetworkManager.inst != null)
			DormeZaNetworkManager.inst.RemovePlayer(this);
		UpdateLobby();
	}

	void UpdateLobby()
	{
		if(NetworkCreateWindow._i != null)
			NetworkCreateWindow._i.UpdatePlayerList();
	}

	/// <summary>
	/// Called for every lobby player once the game is loaded: its player enters the game.
	/// </summary>
	public void FinalizeEnteringGame()
	{
		GetComponent<GamePlayer>().EnterGame();
	}

	/// <summary>
	/// The free game of the lobby's settings, the same on every client for the same seed, with a
	/// main company for each player (in name order) and this player's as the current one.
	/// </summary>
	Game CreateGame(GameSetup setup, FreeGameControl.GoalUI goals, ulong seed)
	{
		Game g = FreeGameControl.CreateGameFromSettings(setup.res, setup.yield, setup.deposit, setup.bank, seed);
		FreeGameControl.ApplyGameGoals(g, goals);
		g.IsNetworkGame = true;
		float salary = g.HQ.AverageSalary;
		g.players.Clear();
		g.companies.Clear();
		List<string> names = new List<string>();
		foreach(LobbyPlayer lp in DormeZaNetworkManager.inst.lobbyPlayers)
			names.Add(lp.PlayerName);
		names.Sort(string.CompareOrdinal);
		foreach(string n in names)
		{
			Player p = new Player();
			p.name = n;
			p.type = PlayerType.network;
			g.players.Add(p);
			MainCompany hq = new MainCompany();
			hq.PlayerName = n;
			hq.name = GlobalTools.GetRandomName(true) + " " + GlobalTools.GetRandomSuffix(true);
			hq.AverageSalary = salary;
			FreeGameControl.ApplyAssetSettings(hq, setup.res);
			g.companies.Add(hq);
			if(n == PlayerName)
			{
				g.HQ = hq;
				g.CurrentCompany = hq;
			}
		}
		return g;
	}

	[Command]
	void CmdSetPlayerName(string n)
	{
		string name = n;
		for(int i = 2; DormeZaNetworkManager.inst.CheckDuplicateName(this, name); i++)
			name = n + i;
		NetworkPlayerName = name;
	}

	[Command]
	void CmdSetReady(bool r)
	{
		NetworkReady = r;
	}

	[ClientRpc]
	void RpcGameSettings(GameSetup setup, GameGoals goals)
	{
		if(!isServer && NetworkCreateWindow._i != null)
			NetworkCreateWindow._i.ApplyGameSettings(setup, goals);
	}

	/// <summary>
	/// Each client builds the game for its own player and reports ready; the game scene follows
	/// when all are.
	/// </summary>
	[ClientRpc]
	void RpcOnPrepareGame(ulong seed)
	{
		if(!isLocalPlayer)
			return;
		DormeZaNetworkManager.inst.PrepareStartGame();
		DormeZaNetworkManager.inst.RegisterPlayer(this);
		NetworkCreateWindow win = NetworkCreateWindow._i;
		MainMenu.i.PrepareGameData(CreateGame(win.CurrentSetup, win.goals, seed));
		CallCmdSetReady(true);
	}

	#region generated network code

	public void CallCmdSetPlayerName(string n)
	{
		CmdSetPlayerName(n);
	}

	public void CallCmdSetReady(bool r)
	{
		CmdSetReady(r);
	}

	public void CallRpcGameSettings(GameSetup setup, GameGoals goals)
	{
		NetworkWriter writer = new NetworkWriter();
		GeneratedNetworkCode._WriteGameSetup_LobbyPlayer(writer, setup);
		GeneratedNetworkCode._WriteGameGoals_LobbyPlayer(writer, goals);
		NetworkReader reader = new NetworkReader(writer);
		GameSetup s = GeneratedNetworkCode._ReadGameSetup_LobbyPlayer(reader);
		RpcGameSettings(s, GeneratedNetworkCode._ReadGameGoals_LobbyPlayer(reader));
	}

	public void CallRpcOnPrepareGame(ulong seed)
	{
		RpcOnPrepareGame(seed);
	}

	#endregion
}
