using System;
using System.Linq;
using IndustryModel;
using IndustryModel.Scenario;
using IndustryModel.Tool;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The network game on one machine: the host's user drives the lobby and the game through the
	/// player; a player on another machine is stood in for by its connection to the host's server and
	/// the commands it sends there.
	/// </summary>
	public class NetworkTests
	{
		static string Me { get { return PersistentDataController.general.networkChatName; } }

		static void Host()
		{
			Play.Start();
			Play.Run("click btStartNet", "click btHost", "wait 1");
		}

		// A player on another machine joins: the server takes its connection and adds its lobby
		// player, which asks for its name.
		static LobbyPlayer Join(string name)
		{
			NetworkConnection conn = new NetworkConnection { connectionId = 1 };
			NetworkServer.AddExternalConnection(conn);
			DormeZaNetworkManager.inst.OnServerAddPlayer(conn, 0);
			LobbyPlayer lp = conn.playerControllers[0].gameObject.GetComponent<LobbyPlayer>();
			lp.CallCmdSetPlayerName(name);
			Play.Run("wait 0.1");
			return lp;
		}

		// The host and Bob start a game and take a field in Texas each; gives Bob's player.
		static GamePlayer PlayWithBob()
		{
			Host();
			LobbyPlayer bob = Join("Bob");
			bob.CallCmdSetReady(true);
			Play.Run("click btReady", "click btStart");
			// Bob has built the game of the seed, then loaded it.
			bob.CallCmdSetReady(true);
			Play.Run("wait 3");
			GamePlayer gp = bob.GetComponent<GamePlayer>();
			gp.CallCmdGameLoaded();
			Play.Run("click am_texas", "click btStartPos", "wait 5");
			Assert.Contains("lblStartPos \"Your start is in Texas. Still choosing: Bob\"", Play.Show());
			// Bob takes the next field and has loaded it.
			gp.CallCmdClaimStartpos("am_texas", 1);
			gp.CallCmdFirstSceneLoaded();
			Play.Run("wait 0.1");
			return gp;
		}

		[Fact]
		public void LobbyListsChatsKicksAndStartsOnceAllAreReady()
		{
			Play.Start();
			Assert.Contains("btHost [button]", Play.Run("click btStartNet", "show"));
			Assert.Contains("lblPlayers \"" + Me + ": not ready\\n\"", Play.Run("click btHost", "wait 1", "show"));
			LobbyPlayer bob = Join("Bob");
			string lobby = Play.Run("click btReady", "click chatInput", "type Hello Bob", "key Return", "show");
			Assert.Contains("lblPlayers \"" + Me + ": ready\\nBob: not ready\\n\"", lobby);
			Assert.Contains("btStart [button disabled]", lobby);
			Assert.Contains("playername \"" + Me + "\"", lobby);
			Assert.Contains("text \"Hello Bob\"", lobby);
			Assert.Contains("btKick1 [button]", lobby);
			Assert.DoesNotContain("btKick0", lobby);

			Assert.Contains("lblPlayers \"" + Me + ": ready\\n\"", Play.Run("click btKick1", "wait 1", "show"));
			Assert.False(bob);

			LobbyPlayer carol = Join("Carol");
			carol.CallCmdSetReady(true);
			Play.Run("click btStart", "wait 1");
			// The game scene waits until Carol has built the game of the seed too.
			Assert.Equal("mainmenu", Application.loadedLevelName);
			carol.CallCmdSetReady(true);
			Play.Run("wait 3");
			Assert.Equal("mainui", Application.loadedLevelName);
			Assert.True(Play.Game.IsNetworkGame && NetworkTools.IsServer);
			Assert.Equal(new[] { "Carol", Me }.OrderBy(n => n, StringComparer.Ordinal), Play.Game.players.Select(p => p.name));
			Assert.Equal(Me, Play.Game.HQ.PlayerName);
			// The host has loaded the game and waits for Carol's.
			Assert.Equal(GamePlayer.GameState.gameloaded, DormeZaNetworkManager.MyPlayer.state);
		}

		[Fact]
		public void HostPlaysWithChatScoreboardRankAndItsMarket()
		{
			GamePlayer bob = PlayWithBob();
			// Both fields' first loads are reported: the game runs.
			Assert.Equal(GamePlayer.GameState.play, DormeZaNetworkManager.MyPlayer.state);
			Assert.Equal(Play.Game.HQ.children[0].site.Scene, Application.loadedLevelName);

			bob.GetComponent<IngameChat>().CallCmdAddChatline("Bob", "Good luck");
			Assert.Contains("unreadCount \"1\"", Play.Show());
			string chat = Play.Run("click btBig", "click expanded/chatInput", "type Thanks", "key Return", "show");
			Assert.Contains("text \"Good luck\"", chat);
			Assert.Contains("playername \"" + Me + "\"", chat);
			Assert.Contains("text \"Thanks\"", chat);
			Assert.DoesNotContain("unreadCount", chat);

			Assert.Contains("rankLong \"Rank 1 of 2\"", chat);
			bob.CallCmdSetCompanyValue(1e9);
			string board = Play.Run("click rank/btScoreboard", "show");
			Assert.Contains("rankLong \"Rank 2 of 2\"", board);
			Assert.True(board.IndexOf("playername \"Bob\"") < board.IndexOf("playername \"" + Me + "\""));
			Assert.Contains("companyvalue \"1,000,000,000\"", board);

			// The host is the server: its market moves day by day and is what the market shows.
			Market m = Play.Game.mc[Play.Game.MainCommID];
			DateTime day = m.LastUpdate;
			Play.Run("wait 20");
			Assert.True(m.LastUpdate > day);
			Assert.Contains("lblPrice \"" + m.CurrentPrice.ToString("N2") + "\"", Play.Run("click menu_market", "show"));
			Assert.NotEmpty(Play.Game.contractmarket.contracts);
		}

		[Fact]
		public void LastPlayerLeftWinsAndLeavingGoesBackToACleanMainMenu()
		{
			GamePlayer bob = PlayWithBob();
			bob.connectionToClient.Disconnect();
			Assert.Contains("headline \"You made it!\"", Play.Run("wait 1", "key Space", "wait 1", "show"));
			Assert.Equal(GameOverInfo.Type.SoleSurvivor, GameOverControl.inst.goinfo.why);
			Assert.Equal(GamePlayer.GameState.gameoverwon, DormeZaNetworkManager.MyPlayer.state);

			Play.Run("click gameoverButtons/btClose", "wait 1");
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Assert.False(NetworkTools.IsNetworkGame);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<NetworkIdentity>());
			Assert.Contains("lblPlayers \"" + Me + ": not ready\\n\"", Play.Run("click btStartNet", "click btHost", "wait 1", "show"));
		}

		[Fact]
		public void TheSeedGivesEveryPlayerTheSameGame()
		{
			Func<string> world = () =>
			{
				Host();
				Play.Run("click btReady");
				DormeZaNetworkManager.inst.StartGame(42);
				Play.Run("wait 3");
				return string.Join(";", Play.Game.companies.Select(c => c.name))
					+ string.Join(";", Play.Game.scenario.worldmap.Values.SelectMany(r => r.sites).Select(s => s.InitialReserve + "/" + s.InitialYield + "/" + s.Scene));
			};
			string first = world();
			Assert.Equal(first, world());
		}

		[Theory]
		[InlineData(true, false, GameOverInfo.Type.OtherPlayerQuicker)]
		[InlineData(false, true, GameOverInfo.Type.SoleSurvivor)]
		public void OtherPlayersEndEndsTheHostsGame(bool bobWins, bool hostWins, GameOverInfo.Type why)
		{
			GamePlayer bob = PlayWithBob();
			bob.CallCmdGameover(bobWins);
			Play.Run("wait 1");
			Assert.True(GameOverControl.inst.gameover);
			Assert.Equal(hostWins, GameOverControl.inst.won);
			Assert.Equal(why, GameOverControl.inst.goinfo.why);
		}
	}
}
