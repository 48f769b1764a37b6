/*
 * Extends the engine's NetworkManager to run a lobby that turns into a networked match. The server
 * refuses a connection when the player limit is reached or the main menu scene isn't loaded: it
 * sends a short message code, then disconnects after a delay, and clients map those codes to
 * disconnect reasons. Lobby and game player objects are added to two lists through RegisterPlayer,
 * and the readiness, ranking, victory and removal methods scan those lists. StartGame broadcasts
 * the seed, waits each frame until every lobby player is ready and then changes the scene; later,
 * CheckPlayersReady moves all game players forward together and starts the periodic time ping.
 * InitializeGame hooks model events so that contract, event and market changes are relayed through
 * the local player's RPCs.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using System.Collections;
using System.Collections.Generic;

using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Event;
using IndustryModel.Tool;

using System;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;


public class DormeZaNetworkManager : NetworkManager
{
	 /// <summary>
	 /// Message ids sent with an EmptyMessage body; OnStartClient registers client handlers for
	 /// OE_SERVERFULL, OE_NOTINLOBBY and OE_KICKEDBYSERVER.
	 /// </summary>
	 public const short OE_PREPAREGAME = 100;
	 public const short OE_SERVERFULL = 101;
	 public const short OE_NOTINLOBBY = 102;
	 public const short OE_KICKEDBYSERVER = 103;

	 public string playername=string.Empty;
	 public delegate void SimpleCall();
	 /// <summary>
	 /// Optional callbacks invoked after the base client handlers run; each is null-checked, so
	 /// they may be left unset.
	 /// </summary>
	 public SimpleCall ClientConnect;
	 public SimpleCall ClientDisconnect;
	 public delegate void ErrorCall(int code);
	 public ErrorCall ClientError;
	 public GameObject LobbyPrefab;
	 public GameObject GameplayPrefab;
	 [HideInInspector]
	 public List<LobbyPlayer> lobbyPlayers;
	 public List<GamePlayer> players;
	 public int playerCount=0;
	 /// <summary>
	 /// Static references to the local player's objects, reset to null in Start; many methods here
	 /// send RPCs through MyPlayer and need it set by then.
	 /// </summary>
	 public static GamePlayer MyPlayer;
	 public static LobbyPlayer MyLobby;
	 /// <summary>
	 /// Seconds between the time pings that NetworkTimePing sends once play starts.
	 /// </summary>
	 public float serverTimePingInterval=5;
	 /// <summary>
	 /// Compared with numPlayers in OnServerConnect: with the default of 2, a connection arriving
	 /// while two players exist is refused.
	 /// </summary>
	 public int playerLimit=2;

	 /// <summary>
	 /// Assigned in Start; other classes reach the manager through it.
	 /// </summary>
	 public static DormeZaNetworkManager inst;
	 /// <summary>
	 /// Chooses which prefab OnServerAddPlayer spawns; PrepareStartGame sets it to false, so
	 /// players added after that get the gameplay prefab.
	 /// </summary>
	 public bool isLobby=true;

	 
	 public delegate void GamePlayerCall(GamePlayer gp);
	 /// <summary>
	 /// Raised by both RemovePlayer overloads with the removed GamePlayer, which is null for a
	 /// lobby object that has no GamePlayer component.
	 /// </summary>
	 public event DormeZaNetworkManager.GamePlayerCall PlayerDisconnect;

	 void Start()
	 {
		  lobbyPlayers=new List<LobbyPlayer>();
		  players=new List<GamePlayer>();
		  MyPlayer=null;
		  MyLobby=null;
		  networkSceneName=string.Empty;
		  inst = this;
	 }

	 public override void OnClientConnect(NetworkConnection conn)
	 {
		  base.OnClientConnect(conn);
		  if(ClientConnect != null)
			   ClientConnect();
	 }

	 public override void OnClientDisconnect(NetworkConnection conn)
	 {
		  base.OnClientDisconnect(conn);
		  if(ClientDisconnect != null)
			   ClientDisconnect();
	 }

	 public override void OnClientError(NetworkConnection conn, int errorCode)
	 {
		  base.OnClientError(conn, errorCode);
		  if(ClientError != null)
			   ClientError(errorCode);
	 }

	 public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	 {
		  GameObject player=null;
		  if(isLobby)
		  {
			   player=(GameObject)Instantiate(LobbyPrefab, Vector3.zero, Quaternion.identity);
		  } else {
			   player=(GameObject)Instantiate(GameplayPrefab, Vector3.zero, Quaternion.identity);
		  }
		  NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
	 }
	 
public override void OnServerConnect(NetworkConnection conn)
	 {
bool refuse=false;
// numPlayers is the base class count of players already added, so the new connection is not yet
// included in it.
if(numPlayers >= playerLimit)
{
     EmptyMessage message=new EmptyMessage();
     conn.Send(DormeZaNetworkManager.OE_SERVERFULL, message);
     refuse=true;
}
// Joining is accepted only while the server is on the main menu scene; if both checks fail, both
// messages are sent before the single disconnect.
if(Application.loadedLevelName != "mainmenu")
{
EmptyMessage message=new EmptyMessage();
     conn.Send(DormeZaNetworkManager.OE_NOTINLOBBY, message);
refuse=true;

}

// A refused connection never reaches the base handler and is cut by DelayedDisconnect after its
// wait.
if(refuse)
{
     StartCoroutine(DelayedDisconnect(conn));
}       else {			
	 base.OnServerConnect(conn);
	}
	 }



IEnumerator DelayedDisconnect(NetworkConnection conn)
{
  // Apparently we need to wait for a bit to let the message be actually transmitted, or else the connection is just cut.
  yield return new WaitForSeconds(0.5f);
  Debug.LogWarning("DelayedDisconnect: Actually executing");
  conn.Disconnect();
}

/// <summary>
/// The client handles this message in OnKickedError, which shows the kicked reason; the disconnect
/// then follows after the same delay used for refusals.
/// </summary>
public void KickPlayer(LobbyPlayer lp)
{
  Debug.LogWarning("KickPlayer: Sending 'KickedByServer' Message and executing delayed disconnect");
  lp.connectionToClient.Send(DormeZaNetworkManager.OE_KICKEDBYSERVER, new EmptyMessage());
  StartCoroutine(DelayedDisconnect(lp.connectionToClient));
}


	 public override void OnServerDisconnect(NetworkConnection conn)
	 {
		  base.OnServerDisconnect(conn);
		  GlobalTools.LogWarning("OnServerDisconnect: Disconnect for connection "+conn.connectionId);
	 }


	 public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
	 {
		  base.OnServerRemovePlayer(conn, player);
		  GlobalTools.LogWarning("OnServerRemovePlayer: Removing "+player);
	 }

	 /// <summary>
	 /// Removes the lobby player from both lists, taking the GamePlayer from the same object;
	 /// unlike the GamePlayer overload, it does not check for a sole survivor.
	 /// </summary>
	 public void RemovePlayer(LobbyPlayer lp)
	 {
		  GlobalTools.LogWarning("RemovePlayer: removing "+lp.PlayerName+" from list of players");
		  lobbyPlayers.Remove(lp);
		  GamePlayer gp=lp.GetComponent<GamePlayer>();
		  players.Remove(gp);
		  if(PlayerDisconnect != null)
			   PlayerDisconnect(gp);
	 }
	 
	 public void RemovePlayer(GamePlayer gp)
	 {
		  GlobalTools.LogWarning("RemovePlayer: removing "+gp.PlayerName+" from list of players");
		  players.Remove(gp);
		  if(PlayerDisconnect != null)
			   PlayerDisconnect(gp);
		  // Runs after the removal, so the remaining list decides whether the local player has
		  // won.
		  CheckSoleSurvivorVictory();
	 }

	 /// <summary>
	 /// Declares the local player the winner when it is the only entry left, or the only player
	 /// still in the play state. Example: A(play), B(gameover), local C(play) gives two players in
	 /// play and no result; once A is removed, C is alone in play and wins.
	 /// </summary>
	 public void CheckSoleSurvivorVictory()
	 {
  		  // No victory is awarded while the main menu is loading.
  		  if(MCP.LoadingMainmenu == true)
  			   return;
		  if(players.Count == 1 && players[0] == MyPlayer) {
			   MyPlayer.MainComp.NetworkedGameover(true);
			   return;
		  }

		  // someone else left?
		  GamePlayer last=null;
		  foreach(GamePlayer sp in players)
		  {
			   if(sp.state == GamePlayer.GameState.play) {
					// The first player found in play is remembered; a second one ends the check
					// without a result.
					if(last == null)
						 last=sp;
					else
						 return; // more than one
			   }
		  }
		  if(last != null && last == MyPlayer) {
			   MyPlayer.MainComp.NetworkedGameover(true);
		  }
	 }

	 /// <summary>
	 /// Polls once per frame until every lobby player reports Ready; an empty lobby list counts as
	 /// all ready, so the scene changes at once.
	 /// </summary>
	 IEnumerator WaitForClientsReady()
	 {
		  bool allready=false;
		  do {
			   allready=true;
			   foreach(LobbyPlayer lp in lobbyPlayers)
			   {
					if(!lp.Ready) {
						 allready=false;
						 break;
					}
			   }
			   if(allready)
					break;
			   yield return new WaitForEndOfFrame();
		  } while(!allready);
		  // The server drives this scene change, and it only happens after every lobby player is
		  // ready.
		  ServerChangeScene("mainui");
	 }

	 /// <summary>
	 /// Switches the manager to game mode and points NetworkTools at it; DontDestroyOnLoad keeps
	 /// this object alive through the change to the game scene.
	 /// </summary>
	 public void PrepareStartGame(bool isserver=false)
	 {
		  isLobby=false;
		  NetworkTools.manager=this;
		  NetworkTools.server=isserver;
		  NetworkTools.GetPlayerName=GetPlayerName;
		  DontDestroyOnLoad(gameObject);
	 }

	 public void StartGame(ulong seed)
	 {
		  Debug.Log ("NetMan: Preparing to start game");
		  PrepareStartGame();
		  Debug.Log ("NetMan: Sending 'Preparegame' to all with seed "+seed);
		  foreach(LobbyPlayer lp in lobbyPlayers)
		  {
			   // Each lobby player's network readiness flag is cleared before it receives the seed
			   // through the RPC.
			   lp.NetworkReady=false;
			   lp.CallRpcOnPrepareGame(seed);
		  }
		  Debug.Log ("NetMan: Waiting for Clients to be ready");
		  StartCoroutine(WaitForClientsReady());
	 }

	 /// <summary>
	 /// No duplicate check, unlike the lobby overload.
	 /// </summary>
	 public void RegisterPlayer(GamePlayer pl) {
		  players.Add(pl);
	 }

	 public void RegisterPlayer(LobbyPlayer pl) {
		  if(!lobbyPlayers.Contains(pl))
			lobbyPlayers.Add(pl);
		  // Only the local lobby player decides whether this process acts as the server.
		  if(pl.isLocalPlayer)
			   NetworkTools.server=pl.isServer;
	 }
	 
	 /// <summary>
	 /// Given to NetworkTools as its name provider in PrepareStartGame.
	 /// </summary>
	 string GetPlayerName()
	 {
		  return playername;
	 }
	 
	 
	 /// <summary>
	 /// Called from MCP.FinalizeLoading once game loading is done, so that each lobby player
	 /// completes its entry into the game.
	 /// </summary>
	 public void FinalizeLoadingGame()
	 {
		  foreach(LobbyPlayer lp in lobbyPlayers)
		  {
			   lp.FinalizeEnteringGame();
		  }
	 }

	 public int GetCurrentPosition()
	 {
		  return GetPlayerPosition(MyPlayer);
	 }

	 /// <summary>
	 /// The rank counts players in play or already won whose target count and company value are
	 /// both at least this player's, so it starts at 1 when the player itself qualifies. Example:
	 /// values 100, 80 and 120 with equal target counts give the 80 player rank 3; tied players
	 /// both get the higher number.
	 /// </summary>
	 public int GetPlayerPosition(GamePlayer pl)
	 {
		  double myval=pl.companyValue;
		  int dcnt=pl.TargetDoneCount;
		  return players.Where((gp)=>gp.TargetDoneCount >= dcnt && gp.companyValue >= myval && (gp.state == GamePlayer.GameState.play || gp.state == GamePlayer.GameState.gameoverwon)).Count();
	 }

	 /// <summary>
	 /// All game players are moved to nextState only when every one of them is in allsetState, and
	 /// an empty list passes that check; nothing happens if the two states are equal. Entering play
	 /// starts the time ping and sends the starting game speed.
	 /// </summary>
	 internal void CheckPlayersReady(GamePlayer.GameState allsetState=GamePlayer.GameState.startposready, GamePlayer.GameState nextState=GamePlayer.GameState.play)
	 {
		  bool valid=true;
		  foreach(GamePlayer sp in players)
		  {
			   if(sp.state != allsetState)
					valid=false;
		  }
		  if(valid && allsetState != nextState) {
			   // every player is done.
			   foreach(GamePlayer sp in players)
			   {
					sp.Networkstate=nextState;
			   }
			   if(nextState == GamePlayer.GameState.play)
			   {
					StartCoroutine(NetworkTimePing());
					// allSpeeds[1] is sent to clients as the starting speed through the local
					// player's RPC.
					MyPlayer.CallRpcUpdateGameSpeed(TimeController.inst.allSpeeds[1]);
			   }
		  }
	 }

	 /// <summary>
	 /// Case-insensitive comparison against every other lobby player's name; the caller's own entry
	 /// is skipped, so keeping one's current name isn't a duplicate.
	 /// </summary>
	 public bool CheckDuplicateName(LobbyPlayer mylp, string val)
	 {
		  foreach(LobbyPlayer lp in lobbyPlayers)
		  {
			   if(mylp==lp)
					continue;
			   if(lp.PlayerName.ToLowerInvariant().Equals(val.ToLowerInvariant()))
			   {
					return true;
			   }
		  }
		  return false;
	 }

	 /// <summary>
	 /// Sends game over to every other player still in play; the victor and players already out are
	 /// skipped.
	 /// </summary>
	 public void PlayerWins(GamePlayer victor)
	 {
		  foreach(GamePlayer sp in players)
		  {
			   if(sp.state != GamePlayer.GameState.play || sp == victor) {
					continue;
			   }
			   sp.CallRpcGameover();
		  }
	 }

	 /// <summary>
	 /// True only when playerCount is above playerLimit, so a count equal to the limit returns
	 /// false.
	 /// </summary>
	 public bool CheckCount()
	 {
		  return (playerCount > playerLimit);
	 }

		/// <summary>
		/// Server-side setup of the shared game: initializes the contract market, attaches the
		/// contract, event and main market hooks, sends the current contracts in one batch, then
		/// asks each player to initialize.
		/// </summary>
		public void InitializeGame()
		{
			 Game g=GameControl.inst.game;
			 ContractMarket cm=g.contractmarket;
			 cm.InitializeContractMarket(g);
			 cm.OnContractAdded+=cm_OnContractAdded;
			 cm.OnContractRemoved+=cm_OnContractRemoved;
			 g.econt.OnNewEvent+=EventControl_OnNewEvent;
			 Debug.Log ("NetMan: Initializing contract market done, sending to clients");
			 // Contracts are converted to the network form in list order, so the array matches
			 // cm.contracts.
			 GamePlayer.NetContract[] netcontracts=new GamePlayer.NetContract[cm.contracts.Count];
			 int i=0;
			 foreach(Contract c in cm.contracts)
			 {
				  netcontracts[i]=new GamePlayer.NetContract(c);
				  i++;
			 }
			 MyPlayer.CallRpcAddMultipleContracts(netcontracts);

			 Market m = g.mc [g.MainCommID];
			 m.OnMarketUpdate += mainmarket_OnMarketUpdate;

			 foreach(GamePlayer sp in players)
			 {
				  sp.CallCmdInitialize();
			 }
		}

		void EventControl_OnNewEvent(GameEvent ge)
		{
			 MyPlayer.CallRpcNewEvent(new GamePlayer.NetGameEvent(ge));
		}

  /// <summary>
  /// Registers the refusal and kick handlers; each one passes a text key to the network window's
  /// disconnect.
  /// </summary>
  public override void OnStartClient (NetworkClient client)
  {
    base.OnStartClient (client);
    client.RegisterHandler (DormeZaNetworkManager.OE_NOTINLOBBY, OnNotinlobbyError);
    client.RegisterHandler (DormeZaNetworkManager.OE_SERVERFULL, OnServerfullError);
    client.RegisterHandler (DormeZaNetworkManager.OE_KICKEDBYSERVER, OnKickedError);
  }


  internal void OnKickedError (UnityEngine.Networking.NetworkMessage netMsg)
  {
    NetworkCreateWindow._i.DoDisconnectClient ("networksetup_gotkicked");
  }

  internal void OnNotinlobbyError (UnityEngine.Networking.NetworkMessage netMsg)
  {
    NetworkCreateWindow._i.DoDisconnectClient ("networksetup_notinlobby");
  }

  internal void OnServerfullError (UnityEngine.Networking.NetworkMessage netMsg)
  {
    NetworkCreateWindow._i.DoDisconnectClient ("networksetup_serverfull");
  }


	 public void SetPlayerLimit(int val)
	 {
		  playerLimit=val;
	 }


	 void mainmarket_OnMarketUpdate ()
	 {
		  Game g = GameControl.inst.game;
		  Market m = g.mc [g.MainCommID];
		  MyPlayer.CallRpcUpdateMainMarket (m.CurrentPrice, m.CurrentDemand);
	 }

	 void cm_OnContractRemoved (int contractid)
	 {
		  MyPlayer.CallRpcRemoveContract (contractid);
	 }

	 void cm_OnContractAdded (int contractid)
	 {
		  Game g = GameControl.inst.game;
		  ContractMarket cm = g.contractmarket;
		  Contract c = null;
		  // Searches from the end of the list, where a newly added contract is likely to be; if
		  // the id isn't found, nothing is sent.
		  for (int i = cm.contracts.Count - 1; i >= 0; i--) {
				if (cm.contracts [i].UniqueID == contractid) {
					 c = cm.contracts [i];
					 break;
				}
		  }
		  if (c != null) {
				  MyPlayer.CallRpcAddContract (new GamePlayer.NetContract(c));
		  }
	 }

	 /// <summary>
	 /// Loops until the coroutine is stopped, sending the current time's ticks every
	 /// serverTimePingInterval seconds through the local player's RPC.
	 /// </summary>
	 private IEnumerator NetworkTimePing()
	 {
		  while(true)
		  {
			   yield return new WaitForSeconds(serverTimePingInterval);
			   MyPlayer.CallRpcTimePing(TimeController.inst.CurrentTime.Ticks);
		  }
	 }

	 /// <summary>
	 /// Comma-joined names of the players still in the startpos state; the result is empty when no
	 /// one is waiting.
	 /// </summary>
	 internal string GetStartposWaitingList()
	 {
		  List<string> iswaiting=new List<string>();
		  foreach(GamePlayer sp in players)
		  {
			   if(sp.state == GamePlayer.GameState.startpos) {
					iswaiting.Add(sp.PlayerName);
			   }
		  }
		  return KGFUtility.JoinToString(iswaiting, ", ");
	 }

    /// <summary>
    /// Local start: unpauses time, then initializes the ranking and the scoreboard from the current
    /// players list.
    /// </summary>
    public void StartPlayLocalGame() {
        TimeController.inst.Paused = false;
        NetworkRankControl._i.Initialize();
        ScoreboardWindow.inst.InitializeScoreboard(players);
    }
}
