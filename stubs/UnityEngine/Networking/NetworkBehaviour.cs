// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNET): NetworkIdentity and
// NetworkBehaviour. On spawn the host calls OnStartServer, OnStartClient, then OnStartLocalPlayer and
// OnStartAuthority for the local player.
using System;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		static uint s_NextNetId = 1;
		public NetworkInstanceId netId { get; private set; }
		public bool isServer { get; internal set; }
		public bool isClient { get; internal set; }
		public bool isLocalPlayer { get; internal set; }
		public bool hasAuthority { get; internal set; }
		public short playerControllerId { get; internal set; }
		public NetworkConnection connectionToClient { get; internal set; }
		public NetworkConnection connectionToServer { get; internal set; }

		public NetworkIdentity() { playerControllerId = -1; }

		internal void AssignNetId() { if (netId.IsEmpty()) netId = new NetworkInstanceId(s_NextNetId++); }
		internal static void ResetIds() { s_NextNetId = 1; }

		NetworkBehaviour[] Behaviours() { return GetComponents<NetworkBehaviour>(); }

		// The host's spawn: server side, then client side.
		internal void StartOnHost()
		{
			isServer = true;
			foreach (NetworkBehaviour b in Behaviours()) Call(b.OnStartServer);
			if (!NetworkClient.active) return;
			isClient = true;
			ClientScene.s_Objects.Add(this);
			foreach (NetworkBehaviour b in Behaviours()) Call(b.OnStartClient);
			if (isLocalPlayer)
				foreach (NetworkBehaviour b in Behaviours()) Call(b.OnStartLocalPlayer);
			if (hasAuthority)
				foreach (NetworkBehaviour b in Behaviours()) Call(b.OnStartAuthority);
		}

		internal void StopOnHost()
		{
			foreach (NetworkBehaviour b in Behaviours()) Call(b.OnNetworkDestroy);
			isServer = isClient = isLocalPlayer = hasAuthority = false;
		}

		static void Call(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		internal uint m_SyncVarDirtyBits;

		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
		public bool isServer { get { NetworkIdentity i = Identity; return i != null && i.isServer; } }
		public bool isClient { get { NetworkIdentity i = Identity; return i != null && i.isClient; } }
		public bool isLocalPlayer { get { NetworkIdentity i = Identity; return i != null && i.isLocalPlayer; } }
		public bool hasAuthority { get { NetworkIdentity i = Identity; return i != null && i.hasAuthority; } }
		public NetworkInstanceId netId { get { NetworkIdentity i = Identity; return i != null ? i.netId : new NetworkInstanceId(0); } }
		public short playerControllerId { get { NetworkIdentity i = Identity; return i != null ? i.playerControllerId : (short)-1; } }
		public NetworkConnection connectionToClient { get { NetworkIdentity i = Identity; return i != null ? i.connectionToClient : null; } }
		public NetworkConnection connectionToServer { get { NetworkIdentity i = Identity; return i != null ? i.connectionToServer : null; } }

		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnNetworkDestroy() { }

		public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }
		// What a [SyncVar]'s generated setter does: set the field, mark it dirty.
		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (!Equals(value, fieldValue)) SetDirtyBit(dirtyBit);
			fieldValue = value;
		}
	}
}
