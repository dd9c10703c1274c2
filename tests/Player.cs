using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALRIVIA.Tests
{
	// Runs the built game as a user does: device commands on its standard input, `screen`
	// listings and the other lines read from its standard output.
	class Player : IDisposable
	{
		readonly Process process;
		readonly List<string> lines = new List<string>();

		public Player(params string[] commands)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"");
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			process = Process.Start(start);
			Send(commands);
		}

		public void Send(params string[] commands)
		{
			foreach (string command in commands)
			{
				process.StandardInput.WriteLine(command);
			}
		}

		// What the screen shows after the commands, a line a sprite.
		public List<string> Screen(params string[] commands)
		{
			Send(commands);
			Send("screen");
			string line;
			while ((line = Read()).StartsWith("screen frame") == false)
			{
				lines.Add(line);
			}
			List<string> screen = new List<string>();
			while ((line = Read()) != "")
			{
				screen.Add(line);
			}
			return screen;
		}

		string Read()
		{
			string line = process.StandardOutput.ReadLine();
			Assert.NotNull(line);
			return line;
		}

		// Ends the input, which closes the game, and gives all that it printed besides the screens.
		public string Close()
		{
			process.StandardInput.Close();
			lines.Add(process.StandardOutput.ReadToEnd());
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
			return string.Join("\n", lines);
		}

		public void Dispose()
		{
			if (process.HasExited == false)
			{
				process.Kill();
			}
		}

		public static bool Shows(List<string> screen, string picture)
		{
			return screen.Any(line => line.StartsWith("gamepic/" + picture + " "));
		}

		// The digits that the tiles of a number sheet show, left to right from (x,y), width apart.
		public static string Number(List<string> screen, string sheet, int x, int y, int width, int count)
		{
			string number = "";
			for (int i = 0; i < count; i++)
			{
				number += screen.Select(line => line.Split(' ')).Single(w => w[0] == "gamepic/" + sheet && w[4] == (x + width * i).ToString() && w[5] == y.ToString())[2];
			}
			return number;
		}
	}

	// Puts back /Documents/score.txt as it was before each test.
	public class KeepsScoreFile : IDisposable
	{
		protected const string ScoreFile = "/Documents/score.txt";
		readonly string saved = File.Exists(ScoreFile) ? File.ReadAllText(ScoreFile) : null;

		public void Dispose()
		{
			if (saved == null)
			{
				File.Delete(ScoreFile);
			}
			else
			{
				File.WriteAllText(ScoreFile, saved);
			}
		}
	}
}
