using UnityEngine.Networking;
using Unity;

/// <summary>
/// The chat of a running network game, on each player's object: a line goes to the server and
/// from there to the chat window of every client.
/// </summary>
public class IngameChat : NetworkBehaviour
{
	public static IngameChat _i;

	public struct stChatLine
	{
		public string sender;
		public string text;
	}

	public void Start()
	{
		if(isLocalPlayer)
			_i = this;
	}

	public void SendChatMessage(string m)
	{
		CallCmdAddChatline(GetComponent<LobbyPlayer>().PlayerName, m);
	}

	[Command]
	void CmdAddChatline(string playername, string text)
	{
		stChatLine cl = new stChatLine();
		cl.sender = playername;
		cl.text = text;
		CallRpcNewChatLine(cl);
	}

	[ClientRpc]
	void RpcNewChatLine(stChatLine cl)
	{
		if(ChatWindowController._i != null)
			ChatWindowController._i.AddChatLine(cl.sender, cl.text);
	}

	#region generated network code

	public void CallCmdAddChatline(string playername, string text)
	{
		CmdAddChatline(playername, text);
	}

	public void CallRpcNewChatLine(stChatLine cl)
	{
		NetworkWriter writer = new NetworkWriter();
		GeneratedNetworkCode._WritestChatLine_IngameChat(writer, cl);
		RpcNewChatLine(GeneratedNetworkCode._ReadstChatLine_IngameChat(new NetworkReader(writer)));
	}

	#endregion
}
