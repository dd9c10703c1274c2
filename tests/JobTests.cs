/*
 * Each test starts the built game as its own process through Player and drives it by device
 * commands. It then checks the `screen` listings and the sound and browser lines that the game
 * prints. A listing line reads as picture, an optional "tile x y", then left and top in screen
 * pixels (origin top-left), then optional scale and alpha. Splitting a tiled line on spaces gives
 * the tile at words 2 and 3 and the corner at words 4 and 5. Each test inherits KeepsScoreFile, so
 * the score file is restored after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace JALRIVIA.Tests
{
	// One test a job, played through the built game.
	public class JobTests : KeepsScoreFile
	{
		/// <summary>
		/// 210 frames is where the first test finds the menu: 100 frames of logo, then 110 more.
		/// </summary>
		const string Menu = "wait 210";

		[Fact]
		public void StartFadesTheLogoInThenShowsTheMenuAndItsMusic()
		{
			using (Player player = new Player())
			{
				// At frame 100 the logo is expected as the only picture, half faded in.
				Assert.Equal("gamepic/logo.png 0 0 alpha 0.5", Assert.Single(player.Screen("wait 100")));
				// This brings the device to frame 210, where the menu replaces the logo.
				List<string> menu = player.Screen("wait 110");
				foreach (string picture in new[] { "main_bg.png 0 0", "main_play1.png 0 330", "main_score1.png 200 374", "main_opinion1.png 394 342", "main_help1.png 596 327", "eye_1.png 821 393" })
				{
					Assert.Contains("gamepic/" + picture, menu);
				}
				// At frame 330 the eye is expected to show its second picture in the same place.
				Assert.Contains("gamepic/eye_2.png 821 393", player.Screen("wait 120"));
				// Closing the input makes the game exit, so every sound line printed so far can be
				// checked.
				string output = player.Close();
				Assert.Contains("sound play se/logo.wav volume 0.70 once", output);
				Assert.Contains("sound play bgm/bgm1.mp3 volume 1.00 loop", output);
				Assert.Contains("sound play se/sound3.wav volume 0.70 once", output);
			}
		}

		[Fact]
		public void MenuButtonShowsItsPressedArtAndOpensOnReleaseAndContactOpensMail()
		{
			using (Player player = new Player(Menu))
			{
				// A press with no release is expected to show the button's pressed picture and
				// open nothing yet.
				List<string> held = player.Screen("down 110 448");
				Assert.Contains("gamepic/main_play3.png 0 330", held);
				Assert.False(Player.Shows(held, "game_menu.png"));
				Assert.True(Player.Shows(player.Screen("up"), "game_menu.png"));
				// Pause, then the pause menu's back (the pause test shows it reaches the menu),
				// then the contact button at the right edge.
				player.Screen("tap 862 43", "tap 300 420", "tap 865 250");
				string output = player.Close();
				Assert.Contains("sound play se/sound0.wav volume 0.70 once", output);
				Assert.Contains("browser mailto:support@studio.example?subject=Feedback for ChickenChicken", output);
			}
		}

		[Fact]
		public void RoundFreesAChickenForTheCageColourAndEndsInItsTally()
		{
			// The 250 frames outlast the countdown; RuleTests' Round waits 244.
			using (Player player = new Player(Menu, "tap 110 448", "wait 250"))
			{
				List<string> board = player.Screen();
				// The cage's tile is its colour. The spaces around it stop "tile 1 2" from
				// matching a line that starts "tile 1 20".
				string[] cage = board.Single(line => line.StartsWith("gamepic/cell/cage.png")).Split(' ');
				string colour = " tile " + cage[2] + " " + cage[3] + " ";
				string[] key = board.Single(line => line.StartsWith("gamepic/cell/key.png" + colour)).Split(' ');
				string[] cageLock = board.Single(line => line.StartsWith("gamepic/cell/lock.png" + colour)).Split(' ');
				// A key is drawn 8 pixels right of its cell.
				player.Send("tap " + (int.Parse(key[4]) + 12) + " " + (int.Parse(key[5]) + 20), "tap " + (int.Parse(cageLock[4]) + 20) + " " + (int.Parse(cageLock[5]) + 20));
				board = player.Screen();
				// Three digits of num1.png at x 76, 110 and 144 on y 26.
				Assert.Equal("001", Player.Number(board, "num1.png", 76, 26, 34, 3));

				// The cage is read again because its colour may have changed after the free.
				string[] cage2 = board.Single(line => line.StartsWith("gamepic/cell/cage.png")).Split(' ');
				// A lock of any other colour is expected to leave the count at 001.
				string[] other = board.First(line => line.StartsWith("gamepic/cell/lock.png") && line.Contains(" tile " + cage2[2] + " " + cage2[3] + " ") == false).Split(' ');
				board = player.Screen("tap " + (int.Parse(other[4]) + 20) + " " + (int.Parse(other[5]) + 20), "wait 1");
				Assert.Equal("001", Player.Number(board, "num1.png", 76, 26, 34, 3));

				// 6100 frames is about 102 seconds, long enough for the round to reach its tally.
				List<string> tally = player.Screen("wait 6100");
				Assert.True(Player.Shows(tally, "calculate.png"));
				// The tally's digits are at x 627, 661 and 695 on y 165.
				Assert.Equal("001", Player.Number(tally, "num2.png", 627, 165, 34, 3));
				// The tally's button returns to the main menu; the extra frame lets the change
				// show.
				Assert.True(Player.Shows(player.Screen("tap 120 472", "wait 1"), "main_bg.png"));
				string output = player.Close();
				Assert.Contains("sound play se/sound1.wav", output);
				Assert.Contains("sound play se/sound2.wav", output);
				Assert.Contains("sound play se/sound6.wav", output);
			}
		}

		[Fact]
		public void PauseOpensItsMenuWhereContinueResumesAndBackGoesToTheMenu()
		{
			using (Player player = new Player(Menu, "tap 110 448", "wait 250"))
			{
				Assert.Contains("gamepic/game_pause2.png 790 10", player.Screen("down 862 43"));
				Assert.True(Player.Shows(player.Screen("up"), "pause_menu.png"));
				List<string> round = player.Screen("tap 501 268", "wait 1");
				Assert.False(Player.Shows(round, "pause_menu.png"));
				Assert.True(Player.Shows(round, "game_menu.png"));
				List<string> menu = player.Screen("tap 862 43", "tap 300 420", "wait 1");
				Assert.True(Player.Shows(menu, "main_bg.png"));
				Assert.False(Player.Shows(menu, "pause_menu.png"));
			}
		}

		[Fact]
		public void BestScoreShowsTheScoreSavedInTheScoreFile()
		{
			// Written before the game starts, so the game reads it when it loads.
			File.WriteAllText(ScoreFile, "1234\n");
			using (Player player = new Player(Menu))
			{
				List<string> best = player.Screen("tap 321 478");
				Assert.True(Player.Shows(best, "score_menu.png"));
				// Four digits 83 pixels apart: x 300, 383, 466 and 549.
				Assert.Equal("1234", Player.Number(best, "num2.png", 300, 250, 83, 4));
				Assert.True(Player.Shows(player.Screen("tap 611 473", "wait 1"), "main_bg.png"));
			}
		}

		[Fact]
		public void OptionsOpenAndTheirBackButtonReturns()
		{
			using (Player player = new Player(Menu))
			{
				Assert.True(Player.Shows(player.Screen("tap 507 457"), "option_menu.png"));
				// Holding the back button shows its pressed picture.
				Assert.Contains("gamepic/back_s.png 499 432", player.Screen("down 611 473"));
				List<string> menu = player.Screen("up", "wait 1");
				Assert.True(Player.Shows(menu, "main_bg.png"));
				Assert.False(Player.Shows(menu, "option_menu.png"));
			}
		}

		[Fact]
		public void HelpArrowsTurnTheSixPagesAndStopAtEitherEnd()
		{
			using (Player player = new Player(Menu))
			{
				// The help opens on page 1, where the left tap changes nothing and no left arrow
				// is drawn.
				List<string> page = player.Screen("tap 700 430", "tap 136 252");
				Assert.True(Player.Shows(page, "help_menu1.png"));
				Assert.False(Player.Shows(page, "left1.png"));
				// From page 1, five right taps reach page 6; the sixth is expected to change
				// nothing.
				page = player.Screen("tap 820 252", "tap 820 252", "tap 820 252", "tap 820 252", "tap 820 252", "tap 820 252");
				Assert.True(Player.Shows(page, "help_menu6.png"));
				Assert.False(Player.Shows(page, "right1.png"));
				Assert.True(Player.Shows(player.Screen("tap 136 252", "wait 1"), "help_menu5.png"));
				Assert.True(Player.Shows(player.Screen("tap 119 472", "wait 1"), "main_bg.png"));
			}
		}
	}
}
