// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNET): messages, connections,
// attributes. A connection's Send calls the handler registered for the message type on the other side
// in the next frame; no content travels, as the game sends only EmptyMessage (one process is host and
// local client; no socket).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public abstract class MessageBase { }

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	/// <summary>
	/// Empty here, while Unity's NetworkMessage carries the message type, connection, reader and
	/// channel, so handlers get none of them.
	/// </summary>
	public class NetworkMessage { }

	public class NetworkConnection
	{
		public int connectionId = -1;
		public bool isReady;
		readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();
		internal NetworkConnection m_Peer;
		internal Dictionary<short, NetworkMessageDelegate> m_Handlers;
		internal bool m_Connected = true;
		internal bool m_ServerSide;

		public List<PlayerController> playerControllers { get { return m_PlayerControllers; } }
		public bool isConnected { get { return m_Connected; } }

		public virtual bool Send(short msgType, MessageBase msg)
		{
			if (!m_Connected || m_Peer == null) return false;
			Network.Queue(m_Peer, msgType);
			return true;
		}

		internal bool InvokeHandler(short msgType)
		{
			NetworkMessageDelegate h;
			if (m_Handlers == null || !m_Handlers.TryGetValue(msgType, out h)) return false;
			h(new NetworkMessage());
			return true;
		}

		// Both ends of the local connection close; the manager hears of it on both sides.
		public void Disconnect()
		{
			if (!m_Connected) return;
			NetworkConnection server = m_ServerSide ? this : m_Peer, client = m_ServerSide ? m_Peer : this;
			m_Connected = false;
			if (m_Peer != null) m_Peer.m_Connected = false;
			NetworkManager.OnLocalDisconnect(server, client);
		}

		public bool GetPlayerController(short playerControllerId, out PlayerController playerController)
		{
			playerController = m_PlayerControllers.Find(p => p.playerControllerId == playerControllerId);
			return playerController != null;
		}

		public override string ToString() { return "connectionId: " + connectionId + " isReady: " + isReady; }
	}

	public class PlayerController
	{
		public short playerControllerId = -1;
		public NetworkIdentity unetView;
		public GameObject gameObject;
		internal PlayerController(GameObject go, short id) { gameObject = go; playerControllerId = id; unetView = go.GetComponent<NetworkIdentity>(); }
		public bool IsValid { get { return playerControllerId != -1; } }
		public override string ToString() { return "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null") + " Player=" + (gameObject != null ? gameObject.name : "null"); }
	}

	/// <summary>
	/// Unlike Unity's, this struct offers no Value property and no == or != operators.
	/// </summary>
	[Serializable]
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		readonly uint m_Value;
		public NetworkInstanceId(uint value) { m_Value = value; }
		public bool IsEmpty() { return m_Value == 0; }
		public bool Equals(NetworkInstanceId o) { return m_Value == o.m_Value; }
		public override bool Equals(object o) { return o is NetworkInstanceId && Equals((NetworkInstanceId)o); }
		public override int GetHashCode() { return (int)m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}

	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
}

namespace UnityEngine.Networking.NetworkSystem
{
	public class EmptyMessage : MessageBase { }
}
