/*
 * Runs Game in the test's own process and sets the touch panel directly each frame instead of
 * reading device commands. This lets each test read and set the game's fields between frames.
 * Start repeats AppMain's order of calls. Frames plays the device loop. Tap, Round and Free build
 * on Frames. Printed records console lines together with the thread that wrote them, because the
 * sound players print from the SoundManager's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace JALRIVIA.Tests
{
	// Starts the game in this process as AppMain does and runs its frames, touching as the device does.
	public class RuleTests : KeepsScoreFile
	{
		/// <summary>
		/// Director.Initialize makes a new Scheduler, so functions scheduled by an earlier test's
		/// game stop running.
		/// </summary>
		static Game Start()
		{
			Director.Initialize();
			Game.Instance = new Game();
			Game.Instance.LoadContent();
			Director.Instance.RunWithScene(Game.Instance.scene);
			return Game.Instance;
		}

		/// <summary>
		/// Each frame sets the touch first, as CheckEvents does. Render then moves the device clock
		/// on 1/60 s for Timer.
		/// </summary>
		static void Frames(int count, bool down = false, float x = 0, float y = 0)
		{
			for (int i = 0; i < count; i++)
			{
				Touch.Set(down, x, y);
				Director.Instance.Update();
				Director.Instance.Render();
			}
		}

		/// <summary>
		/// Press is seen on the first frame and Release on the second, since Touch.Set keeps the
		/// previous state in WasDown.
		/// </summary>
		static void Tap(float x, float y)
		{
			Frames(1, true, x, y);
			Frames(1, false, x, y);
		}

		// A round past its countdown.
		static Game Round()
		{
			Game game = Start();
			// 210 frames for the logo, then the play button, then 244 frames past the countdown.
			Frames(210);
			Tap(110, 448);
			Frames(4 * 61);
			return game;
		}

		// Taps the cage colour's key, then its lock.
		static void Free(Game game)
		{
			foreach (int key in new[] { 1, 0 })
			{
				// Takes the first cell of the cage colour with kg 1, first with is_key 1, then 0,
				// so the key is tapped before the lock.
				Cell cell = game.cell.First(c => c.kg == 1 && c.colori == game.cage_colori && c.is_key == key);
				Tap(cell.x + 20, cell.y + 20);
			}
		}

		// Lines printed while the action runs, each behind the number of the thread that printed it.
		static List<string> Printed(Action action, string until)
		{
			List<string> lines = new List<string>();
			TextWriter console = Console.Out;
			Console.SetOut(new Recorder(lines));
			try
			{
				action();
				// This waits up to 500 × 10 ms = 5 s for the sound thread's line. An empty `until`
				// is met by the first line printed.
				for (int i = 0; i < 500 && lines.Any(line => line.EndsWith(until)) == false; i++)
				{
					Thread.Sleep(10);
				}
			}
			finally
			{
				// The console is restored even when the action throws, so later tests print
				// normally.
				Console.SetOut(console);
			}
			return lines;
		}

		class Recorder : StringWriter
		{
			readonly List<string> lines;

			public Recorder(List<string> lines)
			{
				this.lines = lines;
			}

			/// <summary>
			/// Only WriteLine(string) is recorded, which is what SoundPlayer calls. The lock is
			/// needed because the game's thread and the sound thread both write here.
			/// </summary>
			public override void WriteLine(string value)
			{
				lock (lines)
				{
					lines.Add(Environment.CurrentManagedThreadId + " " + value);
				}
			}
		}

		[Fact]
		public void SoundManagerPlaysMutesAndStopsOffTheGameThread()
		{
			Game game = Start();
			// Start ran on this thread, so this is the game's thread.
			int gameThread = Environment.CurrentManagedThreadId;
			List<string> lines = Printed(delegate
			{
				game.PlaySE("sound5.wav", 2);
				game.PlaySE("sound5.wav", 2);
				game.StopSE(2);
				game.StopSE(3);
				game.PlaySE("sound4.wav", 0);
				game.PlayBGM("bgm1.mp3");
				game.StopBGM();
			}, "sound stop bgm/bgm1.mp3");
			// Keeps only this test's sounds, dropping lines from anything else playing.
			List<string> sounds = lines.Where(line => line.Contains(" sound ") && (line.Contains("sound5") || line.Contains("sound4") || line.Contains("bgm1"))).ToList();
			Assert.All(sounds, line => Assert.False(line.StartsWith(gameThread + " ")));
			// Replaying sound5 stops it first. StopSE(3) adds no line. sound4 on 0 is expected to
			// loop.
			Assert.Equal(new[] { "sound play se/sound5.wav volume 0.70 once", "sound stop se/sound5.wav", "sound play se/sound5.wav volume 0.70 once", "sound volume se/sound5.wav 0.00", "sound stop se/sound5.wav", "sound play se/sound4.wav volume 0.70 loop", "sound play bgm/bgm1.mp3 volume 1.00 loop", "sound stop bgm/bgm1.mp3" }, sounds.Select(line => line.Substring(line.IndexOf(' ') + 1)));
		}

		[Fact]
		public void GameBaseLoadsCropsFreesClearsAndReplacesMusic()
		{
			Game game = Start();
			// A 2×3 crop holds 2 × 3 × 4 = 24 RGBA bytes.
			game.LoadImage("cell/key.png", "crop", 1, 1, 2, 3);
			game.LoadImage(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "gamepic/num1.png")), "bytes");
			SpriteBase crop = game.spriteBaceDictionary["crop"];
			SpriteBase bytes = game.spriteBaceDictionary["bytes"];
			Assert.Equal(new[] { 2, 3, 24 }, new[] { crop.TextureInfo.Texture.Width, crop.TextureInfo.Texture.Height, crop.TextureInfo.Texture.Pixels.Length });
			Assert.Equal(new[] { 10, 1 }, new[] { bytes.TextureInfo.Texture.Width, bytes.TextureInfo.Texture.Height });

			game.FreeImage("bytes");
			Assert.False(game.spriteBaceDictionary.ContainsKey("bytes"));
			Assert.DoesNotContain(bytes, game.scene.Children);

			game.ImageClear();
			Assert.Empty(game.scene.Children);
			game.ImageToScreen("crop", 10, 20);
			Assert.Same(crop, Assert.Single(game.scene.Children));
			// Screen y 20 from the top becomes 544 − 20 = 524 in the scene's y-up coordinates.
			Assert.Equal(new[] { 10.0f, 524.0f }, new[] { crop.Position.X, crop.Position.Y });
			Assert.True(crop.Visible);

			game.AllClear();
			Assert.Empty(game.spriteBaceDictionary);
			Assert.Empty(game.scene.Children);

			List<string> lines = Printed(delegate
			{
				// Each PlayMusic is expected to play at full volume and then drop to 0.50. The
				// second one stops the first.
				game.PlayMusic("/Application/bgm/bgm1.mp3", "first");
				game.PlayMusic("/Application/bgm/bgm1.mp3", "second");
			}, "");
			Assert.Equal(new[] { "sound play bgm/bgm1.mp3 volume 1.00 loop", "sound volume bgm/bgm1.mp3 0.50", "sound stop bgm/bgm1.mp3", "sound play bgm/bgm1.mp3 volume 1.00 loop", "sound volume bgm/bgm1.mp3 0.50" }, lines.Where(line => line.Contains("bgm1")).Select(line => line.Substring(line.IndexOf(' ') + 1)));
			// The dictionary keeps only the newest name.
			Assert.Equal(new[] { "second" }, game.MusicDictionary.Keys);
		}

		[Fact]
		public void FinalScoreWeighsEachCountAndOnlyANewBestIsSaved()
		{
			Game game = Round();
			game.chicken_n = 12;
			game.egg_n = 20;
			game.game_max_combo = 5;
			game.bad_n = 3;
			// One below the round's score, so 280 is a new best.
			game.game_max_score = 279;
			// One second left; 61 frames end the round.
			game.game_time = 1;
			Frames(61);
			Assert.Equal(280, game.game_score);
			Assert.Equal("280", File.ReadAllText(ScoreFile).Trim());

			// The tally's button back to the menu, then play, then the countdown.
			Tap(120, 472);
			Tap(110, 448);
			Frames(4 * 61);
			game.chicken_n = 1;
			game.game_time = 1;
			Frames(61);
			// With one chicken the score is 10, below 280, so neither the best nor the file
			// changes.
			Assert.Equal(10, game.game_score);
			Assert.Equal(280, game.game_max_score);
			Assert.Equal("280", File.ReadAllText(ScoreFile).Trim());
		}

		[Fact]
		public void BasketCatchesTheEggsOnItsSideAndMissesEndTheCombo()
		{
			Game game = Round();
			// After this tap, an egg from AddEgg(1) is expected to be caught and one from
			// AddEgg(0) missed.
			Tap(910, 503);
			game.AddEgg(1);
			Frames(300);
			Assert.Equal(new[] { 1, 1, 0 }, new[] { game.egg_n, game.game_comb, game.bad_n });

			game.AddEgg(0);
			Frames(300);
			Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { game.egg_n, game.game_comb, game.bad_n, game.game_max_combo });
			// Caught and missed eggs both leave the list and the sprite dictionary.
			Assert.Empty(game.l_egg);
			Assert.DoesNotContain(game.spriteBaceDictionary.Keys, name => name.StartsWith("l_legg"));
		}

		[Fact]
		public void TouchedChickenLaysASecondEgg()
		{
			Game game = Round();
			game.AddChicken(1);
			Frames(182);
			C_Chicken chicken = game.l_chicken[0];
			// The tap lands at 38, 30 into the chicken.
			Tap(chicken.x + 38, chicken.y + 30);
			Assert.Equal(1, chicken.touched);
			// Runs as many frames as the chicken's x falls short of 886.
			Frames((int)(886 - chicken.x));
			Assert.Equal(new[] { 883.0f, 883.0f }, game.l_egg.Select(egg => egg.x));
		}

		[Fact]
		public void LevelRisesEveryTenFreedChickensAndStopsAtEight()
		{
			Game game = Round();
			// One free takes 9 to 10, which is expected to raise the level to 2 with 8 cells of kg
			// 1.
			game.chicken_n = 9;
			Free(game);
			Assert.Equal(new[] { 10, 2, 8 }, new[] { game.chicken_n, game.cell_level, game.cell.Count(c => c.kg == 1) });

			// At 80 the level stays at 8, with 32 cells.
			game.chicken_n = 79;
			game.cell_level = 8;
			Free(game);
			Assert.Equal(new[] { 80, 8, 32 }, new[] { game.chicken_n, game.cell_level, game.cell.Count(c => c.kg == 1) });
		}

		[Fact]
		public void ChangeNumShowsTheHighestKeptDigitFirst()
		{
			Game game = Start();
			// Only the lowest three digits of 1234 are kept, and c_num1 shows the highest of them.
			game.changeNum("c_num", 1234, 3, game.num_pic1);
			Assert.Equal(new[] { 2, 3, 4 }, new[] { 1, 2, 3 }.Select(i => ((SpriteTile)game.spriteBaceDictionary["c_num" + i]).TileIndex2D.X));
		}

		[Fact]
		public void FirstStartCreatesTheScoreFileHoldingZero()
		{
			// Deleted first so the game must create the file.
			File.Delete(ScoreFile);
			Game game = Start();
			Assert.Equal("0", File.ReadAllText(ScoreFile).Trim());
			Assert.Equal(0, game.game_max_score);
		}
	}
}
