using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using IndustryModel;

/// <summary>
/// The network lobby. A player hosts a game, or joins one at the manager's network address, under
/// its chat name; then it sees the players and whether they are ready, chats, and marks itself
/// ready. The host sets up the game with the free game's switches, which the clients see, and
/// starts it once everyone is ready.
/// </summary>
public class NetworkCreateWindow : BaseWindow
{
	public static NetworkCreateWindow _i;

	[Header("Connect")]
	public GameObject connectPanel;
	public UIInput inpName;
	public UIInput inpAddress;
	public UIButton btHost;
	public UIButton btJoin;

	[Header("Lobby")]
	public GameObject lobbyPanel;
	public UILabel lblPlayers;
	/// <summary>
	/// The host's kick button for each player in the list, in its order.
	/// </summary>
	public UIButton[] btKick;
	public UIButton btReady;
	public UIButton btStart;
	public UIButton btLeave;
	public FreeGameControl.SetupUI setup;
	public FreeGameControl.GoalUI goals;

	[Header("Chat")]
	public UITable chattbl;
	public ChatLine linePrefab;
	public UIInput chatInput;
	public UIButton btSendMessage;

	/// <summary>
	/// The setup switches' values.
	/// </summary>
	public LobbyPlayer.GameSetup CurrentSetup
	{
		get
		{
			LobbyPlayer.GameSetup s;
			s.res = setup.msSetupResources.Value;
			s.bank = setup.msSetupBank.Value;
			s.deposit = setup.msSetupDeposit.Value;
			s.yield = setup.msSetupYield.Value;
			s.gametype = 0;
			return s;
		}
	}

	/// <summary>
	/// The goal switches' values.
	/// </summary>
	public LobbyPlayer.GameGoals CurrentGoals
	{
		get
		{
			LobbyPlayer.GameGoals g;
			g.account = goals.msGoalAccount.Value;
			g.storage = goals.msGoalStorage.Value;
			g.gametime = goals.msGoalGametime.Value;
			g.fields = goals.msGoalFields.Value;
			g.regions = goals.msGoalRegions.Value;
			return g;
		}
	}

	protected override void Start()
	{
		base.Start();
		_i = this;
		EventDelegate.Add(btHost.onClick, HandleHostClick);
		EventDelegate.Add(btJoin.onClick, HandleJoinClick);
		EventDelegate.Add(btReady.onClick, HandleReadyClick);
		EventDelegate.Add(btStart.onClick, HandleStartClick);
		EventDelegate.Add(btLeave.onClick, Leave);
		EventDelegate.Add(btSendMessage.onClick, SendChatMessage);
		EventDelegate.Add(chatInput.onSubmit, SendChatMessage);
		for(int i = 0; i < btKick.Length; i++)
		{
			int n = i;
			EventDelegate.Add(btKick[i].onClick, () => DormeZaNetworkManager.inst.KickPlayer(DormeZaNetworkManager.inst.lobbyPlayers[n]));
		}
		FreeGameControl.DoFillGoals(goals);
		foreach(UIMultiSwitch ms in Switches())
			EventDelegate.Add(ms.onChange, SendGameSettings);
	}

	void OnDestroy()
	{
		DormeZaNetworkManager nm = DormeZaNetworkManager.inst;
		if(nm != null)
		{
			nm.ClientConnect = null;
			nm.ClientDisconnect = null;
			nm.ClientError = null;
		}
	}

	public override void Show()
	{
		base.Show();
		DormeZaNetworkManager nm = DormeZaNetworkManager.inst;
		nm.ClientConnect = HandleClientConnect;
		nm.ClientDisconnect = HandleClientDisconnect;
		nm.ClientError = HandleClientError;
		inpName.value = PersistentDataController.general.networkChatName;
		inpAddress.value = nm.networkAddress;
		ShowLobby(false);
	}

	public override void OnBtClose()
	{
		if(lobbyPanel.activeSelf)
			Leave();
		base.OnBtClose();
	}

	void ShowLobby(bool lobby)
	{
		connectPanel.SetActive(!lobby);
		lobbyPanel.SetActive(lobby);
	}

	UIMultiSwitch[] Switches()
	{
		return new UIMultiSwitch[] {
			setup.msSetupResources, setup.msSetupBank, setup.msSetupDeposit, setup.msSetupYield,
			goals.msGoalAccount, goals.msGoalStorage, goals.msGoalGametime, goals.msGoalFields, goals.msGoalRegions
		};
	}

	/// <summary>
	/// The chat name is kept for next time and becomes the player's name.
	/// </summary>
	bool TakePlayerName()
	{
		string n = inpName.value.Trim();
		if(n.Length == 0)
			return false;
		PersistentDataController.general.networkChatName = n;
		PersistentDataController.Save();
		DormeZaNetworkManager.inst.playername = n;
		return true;
	}

	void HandleHostClick()
	{
		if(TakePlayerName())
			DormeZaNetworkManager.inst.StartHost();
	}

	void HandleJoinClick()
	{
		if(!TakePlayerName())
			return;
		DormeZaNetworkManager.inst.networkAddress = inpAddress.value.Trim();
		DormeZaNetworkManager.inst.StartClient();
	}

	void HandleClientConnect()
	{
		ShowLobby(true);
		UpdatePlayerList();
	}

	void HandleClientDisconnect()
	{
		DoDisconnectClient("networksetup_disconnected");
	}

	void HandleClientError(int code)
	{
		DoDisconnectClient("networksetup_disconnected");
	}

	void HandleReadyClick()
	{
		LobbyPlayer me = DormeZaNetworkManager.MyLobby;
		if(me != null)
			me.CallCmdSetReady(!me.Ready);
	}

	void HandleStartClick()
	{
		DormeZaNetworkManager.inst.StartGame((ulong)System.DateTime.Now.Ticks);
	}

	/// <summary>
	/// Leaves the lobby (a host ends it) and goes back to host or join.
	/// </summary>
	void Leave()
	{
		if(NetworkServer.active)
			DormeZaNetworkManager.inst.StopHost();
		else
			DormeZaNetworkManager.inst.StopClient();
		ShowLobby(false);
	}

	/// <summary>
	/// Leaves the lobby and tells why.
	/// </summary>
	public void DoDisconnectClient(string reasonKey)
	{
		Leave();
		Dialog.Show(reasonKey);
	}

	/// <summary>
	/// Lists the players and whether they are ready. Only the host sets up the game, kicks the
	/// other players, and it can start once all are ready.
	/// </summary>
	public void UpdatePlayerList()
	{
		DormeZaNetworkManager nm = DormeZaNetworkManager.inst;
		StringBuilder sb = new StringBuilder();
		bool allready = true;
		foreach(LobbyPlayer lp in nm.lobbyPlayers)
		{
			sb.AppendLine(Loca.Get(lp.Ready ? "networksetup_playerready" : "networksetup_playerwaiting", lp.PlayerName));
			allready &= lp.Ready;
		}
		lblPlayers.text = sb.ToString();
		bool host = NetworkServer.active;
		btStart.isEnabled = host && allready && nm.isLobby;
		for(int i = 0; i < btKick.Length; i++)
			btKick[i].gameObject.SetActive(host && i < nm.lobbyPlayers.Count && !nm.lobbyPlayers[i].isLocalPlayer);
		foreach(UIMultiSwitch ms in Switches())
			ms.IsEnabled = host;
	}

	/// <summary>
	/// The host's settings go to every client.
	/// </summary>
	public void SendGameSettings()
	{
		LobbyPlayer me = DormeZaNetworkManager.MyLobby;
		if(me != null && me.isServer)
			me.CallRpcGameSettings(CurrentSetup, CurrentGoals);
	}

	/// <summary>
	/// A client shows the host's settings.
	/// </summary>
	public void ApplyGameSettings(LobbyPlayer.GameSetup s, LobbyPlayer.GameGoals g)
	{
		setup.msSetupResources.SetCurrentValue(s.res);
		setup.msSetupBank.SetCurrentValue(s.bank);
		setup.msSetupDeposit.SetCurrentValue(s.deposit);
		setup.msSetupYield.SetCurrentValue(s.yield);
		goals.msGoalAccount.SetCurrentValue(g.account);
		goals.msGoalStorage.SetCurrentValue(g.storage);
		goals.msGoalGametime.SetCurrentValue(g.gametime);
		goals.msGoalFields.SetCurrentValue(g.fields);
		goals.msGoalRegions.SetCurrentValue(g.regions);
	}

	void SendChatMessage()
	{
		if(string.IsNullOrEmpty(chatInput.value) || SimpleChatRoom._i == null)
			return;
		SimpleChatRoom._i.SendChatMessage(chatInput.value);
		chatInput.value = string.Empty;
	}

	public void AddChatLine(string sender, string text)
	{
		GameObject go = NGUITools.AddChild(chattbl.gameObject, linePrefab.gameObject);
		go.GetComponent<ChatLine>().SetData(sender, text);
		chattbl.repositionNow = true;
	}
}
