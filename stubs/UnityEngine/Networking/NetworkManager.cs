// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNET): NetworkManager,
// NetworkServer, NetworkClient, ClientScene. A game's server is not rebuilt: one process is host and
// local client over a pair of local connections (id 0); no address is called. A client alone
// (StartClient with no local server) cannot connect and is told so (OnClientDisconnect) next frame.
// Host order: OnServerConnect, OnStartClient; next frame OnClientConnect, whose base readies the
// client and asks for a player: OnServerReady, OnServerAddPlayer, spawn. ServerChangeScene loads
// through Application.LoadLevelAsync; when it is done, OnClientSceneChanged (whose base readies and
// adds a player if there is none). StopClient destroys the spawned objects. AddExternalConnection
// takes a remote client's connection, whose messages go nowhere; its player is added by
// OnServerAddPlayer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	// Stand-in only: the queue of messages between the two ends, delivered each frame after Update.
	internal static class Network
	{
		struct Pending { public NetworkConnection to; public short type; public Action action; }
		static readonly List<Pending> s_Queue = new List<Pending>();

		internal static void Queue(NetworkConnection to, short type) { s_Queue.Add(new Pending { to = to, type = type }); }
		internal static void Later(Action a) { s_Queue.Add(new Pending { action = a }); }
		internal static void Clear() { s_Queue.Clear(); }

		internal static void Tick()
		{
			Pending[] now = s_Queue.ToArray();
			s_Queue.Clear();
			foreach (Pending p in now)
			{
				try
				{
					if (p.action != null) p.action();
					else if (p.to.isConnected && !p.to.InvokeHandler(p.type))
						Debug.LogError("Unknown message ID " + p.type + " connId:" + p.to.connectionId);
				}
				catch (Exception e) { Debug.LogException(e); }
			}
			NetworkManager.TickSceneLoad();
		}
	}

	public static class NetworkServer
	{
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

		public static bool active { get; internal set; }
		internal static List<NetworkConnection> connections { get { return s_Connections; } }

		internal static void ResetState()
		{
			active = false;
			s_Connections.Clear();
			s_Objects.Clear();
		}

		internal static NetworkConnection AddLocalConnection()
		{
			NetworkConnection c = new NetworkConnection { connectionId = 0, m_ServerSide = true };
			s_Connections.Add(c);
			return c;
		}

		// A remote client's connection, from a transport outside the stand-in (the caller stands in for
		// that client): the server keeps it and hears of it.
		public static bool AddExternalConnection(NetworkConnection conn)
		{
			if (!active || conn == null) return false;
			conn.m_ServerSide = true;
			s_Connections.Add(conn);
			if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerConnect(conn);
			return true;
		}

		public static void SetClientReady(NetworkConnection conn) { conn.isReady = true; }
		public static void SetAllClientsNotReady() { foreach (NetworkConnection c in s_Connections) c.isReady = false; }

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			if (conn == null || player == null) return false;
			// A player object without a NetworkIdentity gets one added here, whereas Unity logs an
			// error and refuses the player.
			NetworkIdentity id = player.GetComponent<NetworkIdentity>() ?? player.AddComponent<NetworkIdentity>();
			PlayerController old;
			if (conn.GetPlayerController(playerControllerId, out old) && old.gameObject != null)
			{
				Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
				return false;
			}
			if (old != null) conn.playerControllers.Remove(old);
			id.connectionToClient = conn;
			PlayerController pc = new PlayerController(player, playerControllerId);
			conn.playerControllers.Add(pc);
			if (conn.m_Peer != null && NetworkClient.active)
			{
				id.isLocalPlayer = true;
				id.hasAuthority = true;
				ClientScene.s_LocalPlayers.RemoveAll(p => p.playerControllerId == playerControllerId);
				ClientScene.s_LocalPlayers.Add(new PlayerController(player, playerControllerId));
			}
			Spawn(player);
			return true;
		}
		public static void Spawn(GameObject obj)
		{
			if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
			// A missing NetworkIdentity is added here too, where Unity logs an error and spawns
			// nothing.
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
			id.AssignNetId();
			s_Objects[id.netId] = id;
			id.StartOnHost();
		}
		static void UnSpawn(GameObject obj)
		{
			NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
			if (id == null || !s_Objects.Remove(id.netId)) return;
			id.StopOnHost();
		}
		public static void Destroy(GameObject obj)
		{
			if (obj == null) return;
			UnSpawn(obj);
			Object.Destroy(obj);
		}
		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController pc in conn.playerControllers.ToArray()) if (pc.gameObject != null) Destroy(pc.gameObject);
			conn.playerControllers.Clear();
		}
		public static void Shutdown()
		{
			foreach (NetworkIdentity id in new List<NetworkIdentity>(s_Objects.Values)) if (id) id.StopOnHost();
			s_Objects.Clear();
			foreach (NetworkConnection c in s_Connections) c.m_Connected = false;
			s_Connections.Clear();
			active = false;
		}
	}

	public class NetworkClient
	{
		static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
		readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		NetworkConnection m_Connection;

		public static bool active { get { return s_Clients.Count > 0; } }
		public NetworkConnection connection { get { return m_Connection; } }
		public bool isConnected { get { return m_Connection != null && m_Connection.isConnected; } }

		public NetworkClient() { s_Clients.Add(this); }

		internal static void ResetState() { s_Clients.Clear(); }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { m_Handlers[msgType] = handler; }

		// The client end of the local connection pair; the server end is returned.
		internal NetworkConnection ConnectLocal()
		{
			NetworkConnection server = NetworkServer.AddLocalConnection();
			m_Connection = new NetworkConnection { connectionId = 0, m_Handlers = m_Handlers };
			m_Connection.m_Peer = server;
			server.m_Peer = m_Connection;
			return server;
		}
		internal void SetNoConnection() { m_Connection = new NetworkConnection { connectionId = 0, m_Handlers = m_Handlers, m_Connected = false }; }

		public void Shutdown()
		{
			if (m_Connection != null) m_Connection.m_Connected = false;
			s_Clients.Remove(this);
		}
	}

	public static class ClientScene
	{
		internal static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();
		internal static readonly List<NetworkIdentity> s_Objects = new List<NetworkIdentity>();
		public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }
		public static bool ready { get; private set; }

		internal static void ResetState() { s_LocalPlayers.Clear(); s_Objects.Clear(); ready = false; }

		// The spawned objects the client sees go with it.
		public static void DestroyAllClientObjects()
		{
			foreach (NetworkIdentity id in s_Objects) if (id) Object.Destroy(id.gameObject);
			s_Objects.Clear();
		}

		public static bool Ready(NetworkConnection conn)
		{
			if (ready) return false;
			if (conn == null || !conn.isConnected) return false;
			ready = true;
			conn.isReady = true;
			NetworkManager m = NetworkManager.singleton;
			if (m != null && conn.m_Peer != null) m.OnServerReady(conn.m_Peer);
			return true;
		}
		internal static void NotReady() { ready = false; }

		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			if (readyConn == null || !ready) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
			NetworkManager m = NetworkManager.singleton;
			if (m != null && readyConn.m_Peer != null) m.OnServerAddPlayer(readyConn.m_Peer, playerControllerId);
			return true;
		}
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public static string networkSceneName = "";
		static AsyncOperation s_LoadingScene;

		public string networkAddress = "localhost";
		public bool dontDestroyOnLoad = true;
		public bool autoCreatePlayer = true;
		public GameObject playerPrefab;
		public NetworkClient client;
		bool m_ClientLoadedScene;

		public int numPlayers
		{
			get
			{
				int n = 0;
				foreach (NetworkConnection c in NetworkServer.connections)
					foreach (PlayerController p in c.playerControllers) if (p.IsValid && p.gameObject != null) n++;
				return n;
			}
		}

		internal static void ResetState()
		{
			singleton = null;
			networkSceneName = "";
			s_LoadingScene = null;
			Network.Clear();
			NetworkServer.ResetState();
			NetworkClient.ResetState();
			ClientScene.ResetState();
			NetworkIdentity.ResetIds();
		}

		void Awake()
		{
			if (dontDestroyOnLoad)
			{
				if (singleton != null && singleton != this) { Destroy(gameObject); return; }
				DontDestroyOnLoad(gameObject);
			}
			singleton = this;
		}

		// ---- Starting and stopping
		public NetworkClient StartHost()
		{
			// No OnStartHost callback runs here, unlike Unity's manager, which calls it when a
			// host starts.
			if (!StartServer()) return null;
			client = new NetworkClient();
			NetworkConnection server = client.ConnectLocal();
			OnServerConnect(server);
			OnStartClient(client);
			NetworkClient c = client;
			Network.Later(() => { if (client == c && c.isConnected) OnClientConnect(c.connection); });
			return client;
		}

		public bool StartServer()
		{
			// No port is opened, and Unity's OnStartServer callback, which this stub lacks, is
			// never called; a second start while the server is active gives false.
			if (NetworkServer.active) return false;
			singleton = this;
			NetworkServer.active = true;
			return true;
		}

		public NetworkClient StartClient()
		{
			singleton = this;
			client = new NetworkClient();
			OnStartClient(client);
			NetworkClient c = client;
			if (NetworkServer.active)
			{
				NetworkConnection server = c.ConnectLocal();
				OnServerConnect(server);
				Network.Later(() => { if (client == c && c.isConnected) OnClientConnect(c.connection); });
			}
			else
			{
				c.SetNoConnection();
				Network.Later(() => { if (client == c) OnClientDisconnect(c.connection); });
			}
			return client;
		}

		public void StopHost()
		{
			// Unity's manager also calls OnStopHost, OnStopServer and OnStopClient while stopping;
			// this stub has none of those callbacks.
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active) return;
			NetworkServer.Shutdown();
		}

		public void StopClient()
		{
			if (client != null) client.Shutdown();
			client = null;
			ClientScene.DestroyAllClientObjects();
			ClientScene.ResetState();
		}

		// Disconnect of the local connection: the server side, then the client side hear of it.
		internal static void OnLocalDisconnect(NetworkConnection server, NetworkConnection client)
		{
			NetworkManager m = singleton;
			if (m == null) return;
			if (server != null) { NetworkServer.connections.Remove(server); m.OnServerDisconnect(server); }
			if (client != null && m.client != null && m.client.connection == client) m.OnClientDisconnect(client);
		}

		// ---- Scenes
		public virtual void ServerChangeScene(string newSceneName)
		{
			if (string.IsNullOrEmpty(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
			NetworkServer.SetAllClientsNotReady();
			ClientScene.NotReady();
			networkSceneName = newSceneName;
			m_ClientLoadedScene = false;
			s_LoadingScene = Application.LoadLevelAsync(newSceneName);
		}

		internal static void TickSceneLoad()
		{
			// Only the client side hears of a finished load here; Unity's manager also calls
			// OnServerSceneChanged on the server, a callback this stub lacks.
			if (s_LoadingScene == null || !s_LoadingScene.isDone) return;
			s_LoadingScene = null;
			NetworkManager m = singleton;
			if (m == null) return;
			if (m.client != null && m.client.isConnected)
			{
				m.m_ClientLoadedScene = true;
				m.OnClientSceneChanged(m.client.connection);
			}
		}

		// ---- Server callbacks
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
		public virtual void OnServerReady(NetworkConnection conn)
		{
			NetworkServer.SetClientReady(conn);
		}
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
			// Every player starts at the origin, while Unity's base uses a registered start
			// position when one exists, which this stub does not.
			GameObject player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}
		public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
		{
			if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
		}

		// ---- Client callbacks
		public virtual void OnClientConnect(NetworkConnection conn)
		{
			// Unity's base chooses by its online and offline scenes, which this stub lacks; here
			// only a finished ServerChangeScene load stops it from readying and adding a player.
			if (m_ClientLoadedScene) return;
			ClientScene.Ready(conn);
			if (autoCreatePlayer) ClientScene.AddPlayer(conn, 0);
		}
		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
		/// <summary>
		/// Nothing in this stub calls it, unlike Unity, which calls it on a client network error.
		/// </summary>
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (!autoCreatePlayer) return;
			bool found = false;
			foreach (PlayerController p in ClientScene.localPlayers) if (p.gameObject != null) found = true;
			if (!found) ClientScene.AddPlayer(conn, 0);
		}

		public virtual void OnStartClient(NetworkClient client) { }
	}
}
