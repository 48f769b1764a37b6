// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNET): NetworkIdentity and
// NetworkBehaviour. On spawn the host calls OnStartClient.
using System;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		static uint s_NextNetId = 1;
		public NetworkInstanceId netId { get; private set; }
		public bool isServer { get; internal set; }
		public bool isLocalPlayer { get; internal set; }
		public bool hasAuthority { get; internal set; }
		public NetworkConnection connectionToClient { get; internal set; }

		internal void AssignNetId() { if (netId.IsEmpty()) netId = new NetworkInstanceId(s_NextNetId++); }
		internal static void ResetIds() { s_NextNetId = 1; }

		NetworkBehaviour[] Behaviours() { return GetComponents<NetworkBehaviour>(); }

		// The host's spawn: server side, then client side.
		internal void StartOnHost()
		{
			isServer = true;
			if (!NetworkClient.active) return;
			ClientScene.s_Objects.Add(this);
			foreach (NetworkBehaviour b in Behaviours()) Call(b.OnStartClient);
		}

		internal void StopOnHost()
		{
			foreach (NetworkBehaviour b in Behaviours()) Call(b.OnNetworkDestroy);
			isServer = isLocalPlayer = hasAuthority = false;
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
		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
		public bool isServer { get { NetworkIdentity i = Identity; return i != null && i.isServer; } }
		public bool isLocalPlayer { get { NetworkIdentity i = Identity; return i != null && i.isLocalPlayer; } }
		public bool hasAuthority { get { NetworkIdentity i = Identity; return i != null && i.hasAuthority; } }
		public NetworkConnection connectionToClient { get { NetworkIdentity i = Identity; return i != null ? i.connectionToClient : null; } }

		/// <summary>
		/// Unity's NetworkBehaviour also has OnStartServer, OnStartLocalPlayer and
		/// OnStartAuthority, which this stub neither has nor calls.
		/// </summary>
		public virtual void OnStartClient() { }
		public virtual void OnNetworkDestroy() { }

		// What a [SyncVar]'s generated setter does: set the field (one process: nothing to send).
		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit) { fieldValue = value; }
	}
}
