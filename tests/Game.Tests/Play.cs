using System;
using System.Collections.Generic;
using System.IO;
using IndustryModel;
using IndustryModel.Tool;
using OilPlayer;
using UnityEngine;
using Xunit;

// The engine, GameControl and the game's statics are process wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Drives the game as the player does: start, commands, show. HOME and PlayerPrefs live in a temp
	/// folder; an exception logged by the engine fails the test.
	/// </summary>
	static class Play
	{
		static readonly string Unity = FindUnity();
		static readonly string Temp = Path.Combine(Path.GetTempPath(), "oilgame-play-" + Guid.NewGuid().ToString("N"));
		static readonly List<string> Exceptions = new List<string>();

		public static string Saves { get { return MCP.GetPersonalPath("save"); } }
		public static IndustryModel.Data.Game Game { get { return GameControl.inst.game; } }

		static string FindUnity()
		{
			var d = new DirectoryInfo(AppContext.BaseDirectory);
			while (!Directory.Exists(Path.Combine(d.FullName, "001_Unity", "_gamedata"))) d = d.Parent;
			return Path.Combine(d.FullName, "001_Unity");
		}

		/// <summary>
		/// A fresh start in a new temp home, or, with restart, a new run in the same home; gives what
		/// show prints then.
		/// </summary>
		public static string Start(bool restart = false)
		{
			if (!restart)
			{
				if (!Directory.Exists(Temp)) AppDomain.CurrentDomain.ProcessExit += (o, e) => Directory.Delete(Temp, true);
				string home = Path.Combine(Temp, Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(Path.Combine(home, "Documents"));
				Environment.SetEnvironmentVariable("HOME", home);
				PlayerPrefs.FilePath = Path.Combine(home, "playerprefs.txt");
			}
			// What a new process would start with.
			GameControl.inst.game = null;
			PersistentDataController.soundset = null;
			SceneManager.loading = true;
			NetworkTools.manager = null;
			InputControl.ControllerActive = false;
			Exceptions.Clear();
			Host.Start(Unity, (text, stack, type) => { if (type == LogType.Exception) Exceptions.Add(text + "\n" + stack); });
			return Show();
		}

		/// <summary>
		/// Runs the commands (each must find what it names); returns what show prints.
		/// </summary>
		public static string Run(params string[] commands)
		{
			string r = "";
			foreach (string c in commands)
			{
				string o = Host.Run(c);
				Assert.True(c == "show" || o == "", o);
				r += o;
			}
			Assert.Empty(Exceptions);
			return r;
		}

		public static string Show() { return Run("show"); }

		/// <summary>
		/// A fresh career game as a user starts one, on the first field in Texas; gives what show prints.
		/// </summary>
		public static string Career()
		{
			Start();
			Run("click btCarreer", "click 02_career01", "click btStart", "wait 2", "click am_texas", "click btStartPos", "wait 5");
			return Show();
		}

		/// <summary>
		/// A career game whose first field has its whole production chain built, on a fixed seed.
		/// </summary>
		public static void Producing()
		{
			Career();
			GlobalTools.RandGen.Seed = 1;
			Build("drill_rig", "pumpe_gas", "tank_truck", "verb_sepa", "lager_klein", "pipe_nat");
		}

		/// <summary>
		/// The current field orders these units from the unit market, and the game runs until all have arrived.
		/// </summary>
		public static void Build(params string[] units)
		{
			IndustryModel.Data.Company field = Game.CurrentCompany;
			foreach (string id in units)
				field.BuyUnit(Game.unitmarket.NewUnitMarket.Find(u => u.UnitID == id), Game.tc.CurrentTime);
			while (field.units.Exists(u => u.IsBeingDelivered)) Days(1);
		}

		/// <summary>
		/// The game runs fast for that many days, popups closed as they come (Escape), then pauses.
		/// </summary>
		public static void Days(int days)
		{
			DateTime end = Game.tc.CurrentTime.AddDays(days);
			while (Game.tc.CurrentTime < end)
			{
				Run("key Alpha2", "wait 0.5");
				while (EventMessageBig.Visible || EventMessage.Visible || Dialog.Visible || MiscController.mc.PaperVisible) Run("key Escape");
			}
			Run("key Alpha0");
		}

		/// <summary>
		/// A save of a start file in the personal save folder, written at that time.
		/// </summary>
		public static string Save(string scenario, string caption, DateTime written)
		{
			GameControl.inst.Load(IndustryModel.Setup.BaseGameData.inst.scenario[scenario].GameFile.Replace("[GDD]", GlobalTools.DataDir));
			Game.IsScenarioStart = false;
			Directory.CreateDirectory(Saves);
			string path = Path.Combine(Saves, caption + ".igame");
			GameControl.inst.Save(path, caption);
			File.SetLastWriteTime(path, written);
			GameControl.inst.game = null;
			return path;
		}
	}
}
