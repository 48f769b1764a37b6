/*
 * Lobby chat over Unity networking. The local player's instance is published as _i.
 * SendChatMessage sends a command to the server, which broadcasts the line by ClientRpc so every
 * client appends it to the window fetched in OnStartClient.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SimpleChatRoom : NetworkBehaviour
{
	
	public LobbyPlayer player;
	public NetworkCreateWindow win;
	public static SimpleChatRoom _i;
	
	public struct stChatLine
	{
	    public string sender;
		public string text;
	}
		
	[Command]
	void CmdAddChatline(string playername, string text)
	{
	    stChatLine cl = new stChatLine();
		cl.sender = playername;
		cl.text = text;
		RpcNewChatLine(cl);
	}
	
	[ClientRpc]
	void RpcNewChatLine(stChatLine cl)
	{
	    win.AddChatLine(cl.sender, cl.text);
	}

	public override void OnStartClient()
	{
		base.OnStartClient();
		this.win = NetworkCreateWindow._i;
	}
	public void Start()
	{
		if (isLocalPlayer)
		{
			_i = this;
		    player = GetComponent<LobbyPlayer>();
		}
	}
	
	public void SendChatMessage(string m)
	{
        CmdAddChatline(player.PlayerName, m);
	}

	
}
