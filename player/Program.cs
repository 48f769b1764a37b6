using System;
using System.IO;
using UnityEngine;

namespace OilPlayer
{
	/// <summary>
	/// `dotnet run --project player`: the game on the data in 001_Unity/_gamedata, one command a line
	/// from standard input, until `quit` or the end of input.
	/// </summary>
	static class Program
	{
		static void Main()
		{
			Host.Start(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../001_Unity")));
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Console.Write(Host.Run(line));
			PlayerPrefs.Save();
		}
	}
}
