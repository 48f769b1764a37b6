using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;
using IndustryModel.Unit;
using Xunit;

// GameControl.inst, BaseGameData.inst and the GlobalTools hooks are process wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IndustryModel.Tests
{
	/// <summary>
	/// The host's part, as MainMenu.cs and MCP.cs do it: hooks, base data, language, and starting a game.
	/// </summary>
	static class Play
	{
		public static readonly string DataDir = FindDataDir();
		static readonly string Personal = Path.Combine(Path.GetTempPath(), "oilgame-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly List<string> Errors = new List<string>();

		static string FindDataDir()
		{
			var d = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(d.FullName, "001_Unity", "_gamedata", "gamedata.xml")))
				d = d.Parent;
			return Path.Combine(d.FullName, "001_Unity", "_gamedata") + "/";
		}

		static Play()
		{
			GlobalTools.logInfo = s => { };
			GlobalTools.logWarning = s => { };
			GlobalTools.logError = s => Errors.Add(s);
			GlobalTools.GetDataDir = () => DataDir;
			GlobalTools.GetPersonalPath = sub =>
			{
				var p = Path.Combine(Personal, sub) + "/";
				Directory.CreateDirectory(p);
				return p;
			};
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(Personal)) Directory.Delete(Personal, true); };
			LoadBase();
			Loca.lang = "en";
			Loca.InitRepo();
			Loca.LoadDataFile("en");
		}

		/// <summary>
		/// MainMenu.LoadBase
		/// </summary>
		public static BaseGameData LoadBase()
		{
			var bgd = new BaseGameData();
			var xd = new XmlDocument();
			xd.Load(GlobalTools.GetDataDir() + "gamedata.xml");
			bgd.LoadFromNode(xd.DocumentElement.SelectSingleNode("basegamedata"));
			return bgd;
		}

		public static string GameFile(string scenario)
		{
			return BaseGameData.inst.scenario[scenario].GameFile.Replace("[GDD]", DataDir);
		}

		/// <summary>
		/// Loads a start file as the main menu and MCP.FinalizeLoading do; with a region, also claims
		/// its first site as the start.
		/// </summary>
		public static Game Start(string scenario = "career01", string region = "am_texas")
		{
			GlobalTools.RandGen.Seed = 7;
			Errors.Clear();
			GameControl.inst.Load(GameFile(scenario));
			var g = GameControl.inst.game;
			g.IsScenarioStart = false;
			if (region != null)
				g.CurrentCompany = GameControl.inst.SetStartingPosition(region, 0);
			return g;
		}

		public static Game Game { get { return GameControl.inst.game; } }
		public static Company Field { get { return Game.HQ.children[0]; } }

		/// <summary>
		/// One real second is twelve game hours, so each step here is one day.
		/// </summary>
		public static void Days(int n)
		{
			for (int i = 0; i < n; i++)
				Game.tc.AdvanceTime(2f);
		}

		public static SingleUnit Offer(string unitid)
		{
			return Game.unitmarket.NewUnitMarket.First(u => u.UnitID == unitid);
		}

		/// <summary>
		/// Buys new units into the company and waits until all of them have arrived.
		/// </summary>
		public static void Build(Company c, params string[] unitids)
		{
			foreach (var id in unitids)
				c.BuyUnit(Offer(id), Game.tc.CurrentTime);
			while (c.units.Any(u => u.IsBeingDelivered))
				Days(1);
		}

		public static Message Last(MessageQueue q, string langkey)
		{
			return q.queue.FirstOrDefault(m => m.langkey == langkey);
		}
	}
}
