/*
 * Runs a touch-driven chicken-and-egg arcade game as one class that loads every texture and sprite
 * up front and then redraws the active screen each frame. UpdateFrame branches on a mode number,
 * and the play screen alternates a countdown, a timed round and a result screen, all kept in
 * shared fields. The player taps two same-coloured cells, starting with the cage colour, to
 * release a chicken that flies up, walks sideways and lays eggs. The eggs fall toward a basket the
 * player moves between the left and right sides. A best score is read from a text file at startup
 * and written back when a round beats it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


namespace JALRIVIA
{
	/// <summary>
	/// All state lives in fields that every method reads and writes; gameMode selects the screen:
	/// -1 logo fade-in, 0 main menu, 1 play, 2 best score, 3 options, 4 help pages, 5 pause.
	/// </summary>
	public class Game : GameBase
	{
		/// <summary>
		/// The 32 cells built in LoadContent, indexed 0 to 31; only cells with kg == 1 are drawn
		/// and can be tapped.
		/// </summary>
		public List<Cell> cell;
		public List<C_Chicken> l_chicken;
		public List<C_Egg> l_egg;
		public Texture2D cage_pic;
		public Texture2D lock_pic;
		public Texture2D key_pic;
		public Texture2D num_pic1;
		public Texture2D num_pic2;
		/// <summary>
		/// Each cell_listN holds 1-based cell numbers; level N uses the list with 4N entries, and
		/// resetColors subtracts 1 to index cell.
		/// </summary>
		public int[] cell_list8;
		public int[] cell_list7;
		public int[] cell_list6;
		public int[] cell_list5;
		public int[] cell_list4;
		public int[] cell_list3;
		public int[] cell_list2;
		public int[] cell_list1;
		/// <summary>
		/// Ranges 1 to 8; resetLevel has a branch only for these values.
		/// </summary>
		public int cell_level;
		/// <summary>
		/// Colour the first tapped cell must match, drawn in 1..2*cell_level by resetLevel.
		/// </summary>
		public int cage_colori;
		/// <summary>
		/// Index of the first correctly tapped cell, or -1 while nothing is selected.
		/// </summary>
		public int circle_i;
		/// <summary>
		/// Current catch streak; game_max_combo keeps the best streak of the round and feeds the
		/// score.
		/// </summary>
		public int game_comb;
		public int game_max_combo;
		public int game_score;
		public int game_max_score;
		public int game_time;
		public int chicken_n;
		public int egg_n;
		public int bad_n;
		/// <summary>
		/// Flipped before each AddChicken so successive chickens walk in opposite directions.
		/// </summary>
		int w_d=0;

		/// <summary>
		/// Frame counter and frame toggle for the flying sprite beside the cage, which swaps frames
		/// every 21 frames.
		/// </summary>
		int c_stick=0;
		int c_stepi=0;
		/// <summary>
		/// combo_yh and bad_stick are 15-frame countdowns; combo_yh also serves as the vertical
		/// offset of the combo banner.
		/// </summary>
		int combo_yh=0;
		int bad_stick=0;
		/// <summary>
		/// Set to 1 when the round just finished beat the stored best, so the result screen shows
		/// its marker.
		/// </summary>
		int new_kg=0;

		/// <summary>
		/// Current help page, 1 to 6, reset to 1 each time help opens.
		/// </summary>
		int help_menui;
		/// <summary>
		/// Countdown stage: 0 to 3 show the start images one second each, and 4 means the round is
		/// running.
		/// </summary>
		int game_tt=0;

		/// <summary>
		/// Shared by AddChicken and AddEgg so every spawned sprite gets a unique dictionary name.
		/// </summary>
		int g_count;
		int gameMode;
		bool gameOver;

		public int eyei;
		public int chickeni;
		public int selecti;
		public int game_eye_kg;
		public int game_mao_kg;
		/// <summary>
		/// 1 for the normal pause button, 2 while it is held; reset to 1 every frame in GameMenu.
		/// </summary>
		public int pausei;
		/// <summary>
		/// Basket side: 1 is left, 2 is right.
		/// </summary>
		public int basketi;
		
		/// <summary>
		/// Builds every texture, sprite, cell and counter before the first frame, then loads the
		/// best score and plays the logo sound.
		/// </summary>
		public override void  LoadContent()
		{
			c_stick=0;
			c_stepi=0;
			g_count=0;
			w_d=0;

			cage_pic=new Texture2D("/Application/gamepic/cell/cage.png",false);
			lock_pic=new Texture2D("/Application/gamepic/cell/lock.png",false);
			key_pic=new Texture2D("/Application/gamepic/cell/key.png",false);
			num_pic1=new Texture2D("/Application/gamepic/num1.png",false);
			num_pic2=new Texture2D("/Application/gamepic/num2.png",false);

			l_chicken=new List<C_Chicken>();
			l_egg=new List<C_Egg>();
			cell=new List<Cell>();

			// Lists share one prefix; each level appends four more cell numbers, so earlier
			// levels' cells stay in use as the board grows.
			cell_list8=new int[]{2,3,6,7,1,4,5,8,10,11,14,15,9,12,13,16,18,19,22,23,17,20,21,24,26,27,30,31,25,28,29,32};
			cell_list7=new int[]{2,3,6,7,1,4,5,8,10,11,14,15,9,12,13,16,18,19,22,23,17,20,21,24,26,27,30,31};
			cell_list6=new int[]{2,3,6,7,1,4,5,8,10,11,14,15,9,12,13,16,18,19,22,23,17,20,21,24};
            cell_list5=new int[]{2,3,6,7,1,4,5,8,10,11,14,15,9,12,13,16,18,19,22,23};
            cell_list4=new int[]{2,3,6,7,1,4,5,8,10,11,14,15,9,12,13,16};
            cell_list3=new int[]{2,3,6,7,1,4,5,8,10,11,14,15};
            cell_list2=new int[]{2,3,6,7,1,4,5,8};
            cell_list1=new int[]{2,3,6,7};

            // Starts on the logo fade-in.
            gameMode =-1;
            //读入图片
			LoadImage("main_bg.png","bg");
			LoadImage("pause_menu.png","pause_menu");
			LoadImage("score_menu.png","score_menu");
			LoadImage("option_menu.png","option_menu");
			// Registers help_menu1 to help_menu6, the page range the help screen steps through.
			for (int i=1; i<7; i++)
			{
				LoadImage("help_menu"+i+".png", "help_menu"+i);
			}
			LoadImage("game_menu.png", "game_menu");
			LoadImage("game_pause1.png", "game_pause1");
			LoadImage("game_pause2.png", "game_pause2");
			LoadImage("bad.png", "game_bad");
			LoadImage("game_basket.png", "game_basket");

			LoadImage("main_score1.png", "score1");
			LoadImage("main_score2.png", "score2");
			LoadImage("main_score3.png", "score3");
			LoadImage("main_play1.png", "play1");
			LoadImage("main_play2.png", "play2");
			LoadImage("main_play3.png", "play3");
			LoadImage("main_help1.png", "help1");
			LoadImage("main_help2.png", "help2");
			LoadImage("main_help3.png", "help3");
			LoadImage("main_opinion1.png", "opinion1");
			LoadImage("main_opinion2.png", "opinion2");
			LoadImage("main_opinion3.png", "opinion3");
			LoadImage("cover.png", "cover");
			LoadImage("chicken_1.png", "chicken1");
			LoadImage("chicken_2.png", "chicken2");
			LoadImage("chicken_3.png", "chicken3");
			LoadImage("eye_1.png", "eye1");
			LoadImage("eye_2.png", "eye2");
			LoadImage("eye_3.png", "eye3");
			eyei = 1;
			chickeni = 1;
			selecti = 1;
			game_eye_kg=0;
			game_mao_kg=0;
			basketi=1;

			timestick.Reset();
			timestick2.Reset();

			// The cage sprite is cut from the same 4-by-4 sheet layout as the cells, so resetLevel
			// can swap its frame by colour.
			LoadImage(cage_pic, "cage", 4, 4, 3, 2);
			// Each pass adds 8 cells, so 4 passes give 32 cells named cell0 to cell31; level 1's
			// numbers 2, 3, 6, 7 are the cells at x 555 and 397 from the first pass.
			for (int i=0; i<4; i++)
			{
				AddCell(502+70*i,246, 1, 1);
				AddCell(555+70*i,311, 1, 0);
				AddCell(555+70*i,380, 1, 0);
				AddCell(502+70*i,448, 1, 0);
				AddCell(440-70*i,246, 1, 1);
				AddCell(397-70*i,311, 1, 1);
				AddCell(397-70*i,380, 1, 0);
				AddCell(440-70*i,448, 1, 0);
			}
			cell_level=1;
			// Needs the cells above to exist, since it indexes them through cell_list1.
			resetLevel();

			game_score=0;
			// Zeroed here but replaced by Load at the end of this method when the score file
			// already exists.
			game_max_score=0;

			// Each counter uses one sprite per digit, named prefix plus position, so changeNum can
			// swap each digit's frame independently.
			LoadImage(num_pic1, "c_num1",10,1,1,0);
			LoadImage(num_pic1, "c_num2",10,1,0,0);
			LoadImage(num_pic1, "c_num3",10,1,9,0);

			LoadImage(num_pic1, "e_num1",10,1,1,0);
			LoadImage(num_pic1, "e_num2",10,1,0,0);
			LoadImage(num_pic1, "e_num3",10,1,9,0);

			LoadImage(num_pic1, "b_num1",10,1,1,0);
			LoadImage(num_pic1, "b_num2",10,1,0,0);
			LoadImage(num_pic1, "b_num3",10,1,9,0);
			
			LoadImage(num_pic1, "t_num1",10,1,1,0);
			LoadImage(num_pic1, "t_num2",10,1,0,0);
			LoadImage(num_pic1, "t_num3",10,1,9,0);

			LoadImage(num_pic1, "o_num1",10,1,1,0);
			LoadImage(num_pic1, "o_num2",10,1,0,0);
			LoadImage(num_pic1, "o_num3",10,1,9,0);

			LoadImage("game_egg.png", "egg_pic");
			LoadImage("fly1.png", "fly1_pic");
			LoadImage("fly2.png", "fly2_pic");
			LoadImage("walk1.png", "walk1_pic");
			LoadImage("walk2.png", "walk2_pic");
			LoadImage("walk3.png", "walk3_pic");
			LoadImage("walk4.png", "walk4_pic");


			LoadImage("heart.png", "heart_pic");
			LoadImage("circle.png", "circle_pic");
			LoadImage("check.png", "check_pic");


			LoadImage(num_pic2, "cc_num1",10,1,1,0);
			LoadImage(num_pic2, "cc_num2",10,1,0,0);
			LoadImage(num_pic2, "cc_num3",10,1,9,0);

			LoadImage(num_pic2, "ee_num1",10,1,1,0);
			LoadImage(num_pic2, "ee_num2",10,1,0,0);
			LoadImage(num_pic2, "ee_num3",10,1,9,0);

			LoadImage(num_pic2, "bb_num1",10,1,1,0);
			LoadImage(num_pic2, "bb_num2",10,1,0,0);
			LoadImage(num_pic2, "bb_num3",10,1,9,0);
			
			LoadImage(num_pic2, "oo_num1",10,1,1,0);
			LoadImage(num_pic2, "oo_num2",10,1,0,0);
			LoadImage(num_pic2, "oo_num3",10,1,9,0);

			LoadImage(num_pic2, "ss_num1",10,1,1,0);
			LoadImage(num_pic2, "ss_num2",10,1,0,0);
			LoadImage(num_pic2, "ss_num3",10,1,9,0);
			// The score counter has four digit sprites, the others three.
			LoadImage(num_pic2, "ss_num4",10,1,9,0);

			LoadImage("new.png", "new");
			LoadImage("calculate.png", "calculate");
			LoadImage("combo.png", "combo");
			LoadImage("game_1.png", "game1");
			LoadImage("game_2.png", "game2");
			LoadImage("game_3.png", "game3");
			LoadImage("game_start.png", "game_start");
		
			// Second sprites built on existing sprites' textures; these are the names that are
			// drawn and re-registered later.
			LoadImage(spriteBaceDictionary["calculate"].TextureInfo, "calculate_pic");
			LoadImage(spriteBaceDictionary["new"].TextureInfo, "new_pic");
			LoadImage(spriteBaceDictionary["game1"].TextureInfo, "game1_pic");
			LoadImage(spriteBaceDictionary["game2"].TextureInfo, "game2_pic");
			LoadImage(spriteBaceDictionary["game3"].TextureInfo, "game3_pic");
			LoadImage(spriteBaceDictionary["game_start"].TextureInfo, "game_start_pic");


			LoadImage("logo.png","logo");
			// Logo starts fully transparent for the fade-in in UpdateFrame.
			spriteBaceDictionary["logo"].Color.A=0.0f;
			
			LoadImage("back.png","back");
			LoadImage("back_s.png","back_s");
			LoadImage("continue.png","continue");
			LoadImage(spriteBaceDictionary["back_s"].TextureInfo, "back_ss");

			LoadImage("contact1.png","contact1");
			LoadImage("contact2.png","contact2");
			LoadImage("left1.png","left1");
			LoadImage("left2.png","left2");
			LoadImage("right1.png","right1");
			LoadImage("right2.png","right2");
            
			Load();
			
			
			PlaySE("logo.wav",1);
		}


		/// <summary>
		/// Clears the screen, then runs the block for the current gameMode; because the checks are
		/// separate ifs, a mode changed by one block can run its next block in the same frame.
		/// </summary>
		public override void UpdateFrame(float dt)
		{
	 		ScreenClear();

			// Every hit test below passes 544 minus this Y, flipping the vertical axis before
			// comparing with the button centres.
			Vector2 allpos=Director.Instance.CurrentScene.Camera.GetTouchPos(0);

			if (gameMode==-1)
			{
				// Rising 0.005 per frame, alpha reaches 1 after about 200 frames, which starts the
				// menu music and switches to mode 0.
				spriteBaceDictionary["logo"].Color.A+=0.005f;
				if (spriteBaceDictionary["logo"].Color.A >= 1.0f)
				{
					PlayBGM("bgm1.mp3");
					PlaySE("sound3.wav",1);
					gameMode=0;
				}
				DrawImage("logo",0,0);
			}

			if (gameMode==0)
			{
				// Mode 0 fades the logo out at 0.05 per frame and clamps alpha at 0.
				spriteBaceDictionary["logo"].Color.A-=0.05f;
				if (spriteBaceDictionary["logo"].Color.A<=0.0f)
				{
					spriteBaceDictionary["logo"].Color.A=0.0f;
				}
				DrawImage("logo",0,0);
			}

			if (gameMode == 0)
			{
				MainMenu();
            }

			if (gameMode == 1)
			{
				GameMenu();
            }

			if (gameMode == 2)
			{
				DrawImage("score_menu",0,0);
				DrawChicken();
				// Buttons act on Release; while the finger is Down only the pressed image is
				// drawn.
				if (Input2.Touch00.Release)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 611,473, 50)){PlaySE("sound0.wav",1);gameMode=0;}
				}
				if (Input2.Touch00.Down)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 611,473, 50)){DrawImage("back_s",499,432);}
				}
				showNum("ss_num",300,250, 4, 83, 1);
            }

			if (gameMode == 3)
			{
				DrawImage("option_menu",0,0);
				DrawChicken();
				if (Input2.Touch00.Release)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 611,473, 50)){PlaySE("sound0.wav",1);gameMode=0;}
				}
				if (Input2.Touch00.Down)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 611,473, 50)){DrawImage("back_s",499,432);}
				}
				DrawChicken();
            }

			if (gameMode == 4)
			{
				DrawImage("help_menu"+help_menui,0,0);
				DrawChicken();
				
				if (Input2.Touch00.Release)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 119,472, 50)){PlaySE("sound0.wav",1);gameMode=0;}
					// Left and right arrows step the page only within 1 to 6.
					if (IfInCircle(allpos.X, 544-allpos.Y, 136,252, 50)&&help_menui>1){help_menui--;PlaySE("sound0.wav",1);}
					if (IfInCircle(allpos.X, 544-allpos.Y, 820,252, 50)&&help_menui<6){help_menui++;PlaySE("sound0.wav",1);}
				}
				int lefti=1;
				int righti=1;
				if (Input2.Touch00.Down)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 119,472, 50)){DrawImage("back_s",9,431);}
					if (IfInCircle(allpos.X, 544-allpos.Y, 136,252, 50)&&help_menui>1){lefti=2;}
					if (IfInCircle(allpos.X, 544-allpos.Y, 820,252, 50)&&help_menui<6){righti=2;}
				}
				// An arrow is hidden on the first or last page; lefti or righti picks its pressed
				// frame.
				if (help_menui>1)DrawImage("left"+lefti,110,200);
				if (help_menui<6)DrawImage("right"+righti,790,200);
            }

			if (gameMode == 5)
			{
				if (Input2.Touch00.Release)
				{
					// Continue returns to play without resetting any round state; back goes to the
					// main menu.
					if (IfInCircle(allpos.X, 544-allpos.Y, 501,268, 140)){PlaySE("sound0.wav",1);gameMode=1;}
					if (IfInCircle(allpos.X, 544-allpos.Y, 300,420, 140)){PlaySE("sound0.wav",1);gameMode=0;}
				}
				if (Input2.Touch00.Down)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 501,268, 140)){DrawImage("continue",336,195);}
					if (IfInCircle(allpos.X, 544-allpos.Y, 300,420, 140)){DrawImage("back",109,349);}
				}
				DrawImage("pause_menu",0,0);
				DrawImage("cover",0,520);
				DrawChicken();
            }
		}
		/// <summary>
		/// Draws the play screen and, while the round runs, moves eggs and chickens, handles taps
		/// and counts down the timer; the result screen takes over once gameOver is set.
		/// </summary>
		public void GameMenu()
		{
			Vector2 allpos=Director.Instance.CurrentScene.Camera.GetTouchPos(0);
			// Advances the countdown stage once per second until it reaches 4.
			if (game_tt<4)
			{
				if (timestick3.Milliseconds() > 1000)
				{
					game_tt++;
					timestick3.Reset();
				}
			}
			if (game_tt==0)DrawImage("game3_pic",393,182);
			if (game_tt==1)DrawImage("game2_pic",393,182);
			if (game_tt==2)DrawImage("game1_pic",393,182);
			if (game_tt==3)DrawImage("game_start_pic",183,203);
			pausei=1;
			// Decrements once per frame, so the banner slides over 15 frames after a catch.
			combo_yh--;
			if (combo_yh<0)combo_yh=0;
			if (combo_yh>0)
			{
				if (basketi==1)
				{
					DrawImage("combo",18,460+combo_yh);
					showNum("o_num",18,490+combo_yh,3,30,0.3f);
				}
				else
				{
					DrawImage("combo",862,460+combo_yh);
					showNum("o_num",862,490+combo_yh,3,30,0.3f);
				}
			}
			bad_stick--;
			if (bad_stick<0)bad_stick=0;
			// The bad marker appears on the side opposite the basket, where the missed egg fell.
			if (bad_stick>0)
			{
				if (basketi==2)
				{
					DrawImage("game_bad",43,495);
				}
				else
				{
					DrawImage("game_bad",887,495);
				}
			}


			// Four in-round counters: chickens, eggs, bad eggs and time left.
			showNum("c_num",76,26, 3, 34, 0.4f);
			showNum("e_num",230,26, 3, 34, 0.4f);
			showNum("b_num",395,26, 3, 34, 0.4f);
			showNum("t_num",584,26, 3, 34, 0.4f);

			DrawImage("game_menu",0,0);
			DrawImage("cage",460, 321,0.7f);
			// Frame toggle for the flying sprite next to the cage.
			c_stick++;
			if (c_stick>20)
			{
				c_stick=0;
				if (c_stepi==0)c_stepi=1;else c_stepi=0;
			}
			if (c_stepi==0)DrawImage("fly1_pic",458,350);
			else DrawImage("fly2_pic",458,350);
			for (int i=0; i<cell.Count; i++)
			{
				if (cell[i].kg==1)
				{
					if (cell[i].is_key == 1)
					{
						// Key cells are drawn 8 pixels right of their stored position; hit tests
						// still use the stored one.
						DrawImage(cell[i].name,cell[i].x+8, cell[i].y);
					}
					else 
					{
						DrawImage(cell[i].name, cell[i].x, cell[i].y);
					}
					if (i==circle_i)
					{
						DrawImage("circle_pic",cell[i].x-10, cell[i].y-15);
					}
				}
			}
			for (int i=0; i<l_egg.Count; i++)
			{
				DrawImage(l_egg[i].name, l_egg[i].x,l_egg[i].y);
			}
			for (int i=0; i<l_chicken.Count; i++)
			{
				if (l_chicken[i].mode==0)
				{
					if (l_chicken[i].stepi==0)DrawImage(l_chicken[i].name1, l_chicken[i].x,l_chicken[i].y);
					else DrawImage(l_chicken[i].name2, l_chicken[i].x,l_chicken[i].y);
				}
				else
				{
					if (l_chicken[i].stepi==0)DrawImage(l_chicken[i].name3, l_chicken[i].x,l_chicken[i].y);
					else DrawImage(l_chicken[i].name4, l_chicken[i].x,l_chicken[i].y);
					// Touched walking chickens show a heart above them that bobs 5 pixels with the
					// walk frame.
					if (l_chicken[i].touched==1)DrawImage(l_chicken[i].name0, l_chicken[i].x+5,l_chicken[i].y-60+l_chicken[i].stepi*5,0.6f);
				}
			}
			if (basketi==1)
			{
				DrawImage("game_basket",28,480);
			}
			else
			{
				DrawImage("game_basket",872,480);
			}
			// Result screen; the sprites it draws were filled with the final numbers when time ran
			// out.
			if (gameOver==true)
			{
				DrawImage("calculate_pic",0,0);
				showNum("cc_num",627,165, 3, 34, 0.4f);
				showNum("ee_num",627,202, 3, 34, 0.4f);
				showNum("bb_num",627,245, 3, 34, 0.4f);
				showNum("oo_num",627,281, 3, 34, 0.4f);
				showNum("ss_num",598,372, 4, 34, 0.4f);
				if (new_kg==1)
				{
					DrawImage("new_pic",732,356);
				}
				if (Input2.Touch00.Release)
				{
					// The back button only leaves for the main menu; the next round is reset there
					// by the play button.
					if (IfInCircle(allpos.X, 544-allpos.Y, 120,472, 80)){gameMode=0;PlaySE("sound0.wav",1);}
				}
				if (Input2.Touch00.Down)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 120,472, 80)){DrawImage("back_ss",9,431);}
				}
			}
			// Everything below, including the pause button, stops once the round ends.
			if (gameOver==false)
			{
				//倒计时
				if (game_tt==4)
				{
					// timestick is shared with DrawChicken's blink timer. That blink timer only
					// runs outside play mode, so during play it does not disturb the countdown.
					if (timestick.Milliseconds() > 1000)
					{
						// Counts down from the 100 set by the play button, one second per step.
						game_time--;
						timestick.Reset();
						changeNum("t_num", game_time, 3, num_pic1);

						if (game_time == 0)
						{
							PlaySE("sound6.wav",1);
							gameOver = true;
							// Folds the unbroken streak into the best combo before scoring.
							if (game_comb > game_max_combo)game_max_combo = game_comb;
							// For example 20 chickens, 30 eggs, best combo 8 and 4 bad eggs give
							// 200 + 150 + 120 - 20 = 450.
							game_score = 10 * chicken_n + 5 * egg_n + 15 * game_max_combo - 5*bad_n;
							LoadImage(spriteBaceDictionary["calculate"].TextureInfo, "calculate_pic");
							LoadImage(spriteBaceDictionary["back_s"].TextureInfo, "back_ss");
							changeNum("cc_num", chicken_n, 3, num_pic2);
							changeNum("ee_num", egg_n, 3, num_pic2);
							changeNum("bb_num", bad_n, 3, num_pic2);
							changeNum("oo_num", game_max_combo, 3, num_pic2);
							changeNum("ss_num", game_score, 4, num_pic2);
							// Only a strictly higher score is stored, saved at once and flagged as
							// new.
							if (game_score > game_max_score)
							{
								new_kg=1;
								game_max_score = game_score;
								LoadImage(spriteBaceDictionary["new"].TextureInfo, "new_pic");
								Save();
							}
						}
					}
					// Eggs fall 1 pixel per frame from y 182, reaching the catch band 450 to 470
					// after 268 frames.
					for (int i=0; i<l_egg.Count; i++)
					{
						l_egg[i].y++;
						// Inside the band an egg is caught as soon as the basket is on its side (x
						// 38 is left, else right); otherwise it keeps falling.
						if (l_egg[i].y <= 470 && l_egg[i].y >= 450 )
						{
							if (l_egg[i].x == 38)
							{

								if (basketi==1)
								{
									egg_n++;
									changeNum("e_num", egg_n, 3, num_pic1);
									PlaySE("sound5.wav",1);
									FreeImage(l_egg[i].name);
									// Step back after RemoveAt so the next egg, now at index i, is
									// not skipped.
									l_egg.RemoveAt(i);
									i--;
									game_comb++;
									changeNum("o_num", game_comb, 3, num_pic1);
									combo_yh=15;
								}
							}
							else
							{
								if (basketi==2)
								{
									egg_n++;
									changeNum("e_num", egg_n, 3, num_pic1);
									PlaySE("sound5.wav",1);
									FreeImage(l_egg[i].name);
									l_egg.RemoveAt(i);
									i--;
									game_comb++;
									changeNum("o_num", game_comb, 3, num_pic1);
									combo_yh=15;
								}
							}
						}
						else if (l_egg[i].y > 470)
						{
							if (l_egg[i].x == 38)
							{
								if (basketi==2)
								{
									bad_n++;
									changeNum("b_num", bad_n, 3, num_pic1);
									PlaySE("sound4.wav",1);
									if (game_comb > game_max_combo)game_max_combo = game_comb;
									game_comb = 0;
									bad_stick=15;
								}
							}
							else
							{
								if (basketi==1)
								{
									bad_n++;
									changeNum("b_num", bad_n, 3, num_pic1);
									PlaySE("sound4.wav",1);
									if (game_comb > game_max_combo)game_max_combo = game_comb;
									game_comb = 0;
									bad_stick=15;
								}
							}
							FreeImage(l_egg[i].name);
							l_egg.RemoveAt(i);
							i--;
						}
					}

					// Walking frames toggle every 21 frames per chicken.
					for (int i=0; i<l_chicken.Count; i++)
					{
						l_chicken[i].stick++;
						if (l_chicken[i].stick>20)
						{
							l_chicken[i].stick=0;
							if (l_chicken[i].stepi==0)l_chicken[i].stepi=1;
							else l_chicken[i].stepi=0;
						}
						if (l_chicken[i].mode==0)
						{
							// Chickens first fly straight up from y 300 and switch to walking once
							// y drops below 120.
							l_chicken[i].y = l_chicken[i].y - 1;
							if (l_chicken[i].y < 120)
							{
								l_chicken[i].mode = 1;
							}
						}
						else
						{
							// d 0 walks left, d 1 walks right, 1 pixel per frame.
							if(l_chicken[i].d==0)l_chicken[i].x = l_chicken[i].x - 1;
							else l_chicken[i].x = l_chicken[i].x + 1;
							// x starts at 460 and moves by exactly 1, so each equality check fires
							// once, only for chickens heading that way; touched chickens lay a
							// second egg 25 pixels further.
							if (l_chicken[i].x==860)
							{
								AddEgg(1);
							}
							if (l_chicken[i].x==885 && l_chicken[i].touched==1)
							{
								AddEgg(1);
							}

							if (l_chicken[i].x==38)
							{
								AddEgg(0);
							}
							if (l_chicken[i].x==13 && l_chicken[i].touched==1)
							{
								AddEgg(0);
							}
							// Off-screen chickens drop all five sprites; the four walk and fly
							// sprites are detached from the scene and the heart is freed.
							if (l_chicken[i].x > 960)
							{
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name1],true);
								spriteBaceDictionary.Remove(l_chicken[i].name1);
								
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name2],true);
								spriteBaceDictionary.Remove(l_chicken[i].name2);
								
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name3],true);
								spriteBaceDictionary.Remove(l_chicken[i].name3);
								
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name4],true);
								spriteBaceDictionary.Remove(l_chicken[i].name4);
								
								FreeImage(l_chicken[i].name0);
								
								l_chicken.RemoveAt(i);
								i--;

							}
							else if (l_chicken[i].x < -200)
							{
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name1],true);
								spriteBaceDictionary.Remove(l_chicken[i].name1);
								
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name2],true);
								spriteBaceDictionary.Remove(l_chicken[i].name2);
								
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name3],true);
								spriteBaceDictionary.Remove(l_chicken[i].name3);
								
								scene.RemoveChild(spriteBaceDictionary[l_chicken[i].name4],true);
								spriteBaceDictionary.Remove(l_chicken[i].name4);
								
								FreeImage(l_chicken[i].name0);
								
								l_chicken.RemoveAt(i);
								i--;
							}
						}
					}

					// Cell taps: first a cell matching the cage colour, then a different cell of
					// that same colour.
					if (Input2.Touch00.Press)
					{
						for (int i=0; i<cell.Count; i++)
						{
							if (cell[i].kg==1)
							{
								if (IfInCircle(allpos.X, 544-allpos.Y, cell[i].x+20,cell[i].y+20,30))
								{

									// A wrong first pick reshuffles the board; a right one marks
									// the cell with the circle.
									if (circle_i==-1)
									{
										if (cage_colori==cell[i].colori)
										{
											circle_i=i;
										}
										else
										{
											resetLevel();
											PlaySE("sound2.wav",1);
										}
									}
									else
									{
										// Tapping the selected cell again does nothing.
										if (i!=circle_i)
										{
											if (cell[i].colori==cell[circle_i].colori)
											{
												if(w_d==0)w_d=1;
												else w_d=0;
												AddChicken(w_d);
												chicken_n++;
												// Every tenth chicken raises the level, which stops
												// at 8; e.g. the 10th chicken moves level 1 to 2, so
												// the board grows from 4 to 8 cells.
												if (chicken_n % 10 == 0 && cell_level<8)
												{
													cell_level++;
												}
												resetLevel();
												changeNum("c_num", chicken_n, 3, num_pic1);

												circle_i=-1;
												PlaySE("sound1.wav",1);
											}
											else
											{
												resetLevel();
												circle_i=-1;
												PlaySE("sound2.wav",1);
											}
										}
									}
								}
							}
						}
					}

					// A walking chicken can be touched only once, which adds its heart and second
					// egg.
					if (Input2.Touch00.Press)
					{
						for (int i=0; i<l_chicken.Count; i++)
						{
							if (l_chicken[i].mode==1 &&l_chicken[i].touched==0)
							{
								if (IfInCircle(allpos.X, 544-allpos.Y, l_chicken[i].x+38,l_chicken[i].y+30,35))
								{
									l_chicken[i].touched=1;
									PlaySE("sound0.wav",1);
								}
							}
						}
					}

					// Tapping near either basket position moves the basket there.
					if (Input2.Touch00.Press)
					{
						if (IfInCircle(allpos.X, 544-allpos.Y, 57,503,60))
						{
							basketi=1;
						}
						if (IfInCircle(allpos.X, 544-allpos.Y, 910,503,60))
						{
							basketi=2;
						}
					}
				}
				// Pause works during the countdown too, since it sits outside the game_tt check.
				if (Input2.Touch00.Release)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 862,43,40)){gameMode=5;PlaySE("sound0.wav",1);}
					
				}
				if (Input2.Touch00.Down)
				{
					if (IfInCircle(allpos.X, 544-allpos.Y, 862,43,40))pausei=2;
				}
			}

			// Drawn last each frame, with the pressed frame when pausei is 2.
			DrawImage("game_pause"+pausei, 790,10);
		}

		public int playi;
		public int scorei;
		public int helpi;
		public int opinioni;

		/// <summary>
		/// Draws the main menu and handles its buttons; the play button also resets every round
		/// variable before switching to mode 1.
		/// </summary>
		public void MainMenu()
		{
			Vector2 allpos=Director.Instance.CurrentScene.Camera.GetTouchPos(0);

			// Button frames reset each frame; a held button sets its frame to 3 below.
			playi=1;
			scorei=1;
			helpi=1;
			opinioni=1;
			if (Input2.Touch00.Release)
			{
				// Frees the sprites of any eggs and chickens left from the last round before
				// clearing the lists, and restarts the countdown from stage 0 with 100 seconds.
				if (IfInCircle(allpos.X, 544-allpos.Y, 110,448,100)){gameMode=1;PlaySE("sound0.wav",1);game_time=100;game_score=0;chicken_n=0;egg_n=0;bad_n=0;circle_i=-1;cell_level=1;resetLevel();foreach (C_Egg egg in l_egg)FreeImage(egg.name);foreach (C_Chicken chicken in l_chicken){FreeImage(chicken.name0);FreeImage(chicken.name1);FreeImage(chicken.name2);FreeImage(chicken.name3);FreeImage(chicken.name4);}l_egg.Clear();l_chicken.Clear();gameOver=false;game_comb=0;combo_yh=0;new_kg=0;bad_stick=0;timestick3.Reset();game_tt=0;game_max_combo=0;
					changeNum("c_num", chicken_n, 3, num_pic1);
					changeNum("e_num", egg_n, 3, num_pic1);
					changeNum("b_num", bad_n, 3, num_pic1);
					changeNum("t_num", game_time, 3, num_pic1);
					// Re-registers the countdown sprites from their base textures before the new
					// round draws them.
					LoadImage(spriteBaceDictionary["game1"].TextureInfo, "game1_pic");
					LoadImage(spriteBaceDictionary["game2"].TextureInfo, "game2_pic");
					LoadImage(spriteBaceDictionary["game3"].TextureInfo, "game3_pic");
					LoadImage(spriteBaceDictionary["game_start"].TextureInfo, "game_start_pic");
				}
				// Loads the best score into the four score digits before the score screen shows
				// them.
				if (IfInCircle(allpos.X, 544-allpos.Y, 321,478,80)){gameMode=2;PlaySE("sound0.wav",1);changeNum("ss_num",game_max_score, 4, num_pic2);}
				if (IfInCircle(allpos.X, 544-allpos.Y, 507,457,100)){gameMode=3;PlaySE("sound0.wav",1);}
				if (IfInCircle(allpos.X, 544-allpos.Y, 700,430,90)){gameMode=4;help_menui=1;PlaySE("sound0.wav",1);}
			}

			if (Input2.Touch00.Down)
			{
				if (IfInCircle(allpos.X, 544-allpos.Y, 110,448,100)){playi=3;scorei=1;helpi=1;opinioni=1;}
				if (IfInCircle(allpos.X, 544-allpos.Y, 321,478,80)){playi=1;scorei=3;helpi=1;opinioni=1;}
				if (IfInCircle(allpos.X, 544-allpos.Y, 507,457,100)){playi=1;scorei=1;opinioni=3;helpi=1;}
				if (IfInCircle(allpos.X, 544-allpos.Y, 700,430,90)){playi=1;scorei=1;opinioni=1;helpi=3;}
			}

			int contacti=1;
			if (Input2.Touch00.Release)
			{
				// Hands a mail link to the platform shell when the contact button is released.
				if (IfInCircle(allpos.X, 544-allpos.Y, 865,250,50))
				{
					string url="mailto:support@studio.example?subject=Feedback for ChickenChicken";
					Shell.Action action = Shell.Action.BrowserAction(url);
					Shell.Execute(ref action);
				}
			}
			if (Input2.Touch00.Down)
			{
				if (IfInCircle(allpos.X, 544-allpos.Y, 865,250,50)){contacti=2;}
			}

			DrawImage("contact"+contacti,777,210);
			DrawImage("bg",0,0);
			DrawImage("play"+playi,0,330);
			DrawImage("score"+scorei,200,374);
			DrawImage("opinion"+opinioni,394,342);
			DrawImage("help"+helpi,596,327);
			DrawImage("cover",0, 520);
			DrawChicken();
		}
		/// <summary>
		/// Animates the menu chicken: after 2000 ms idle the eyes step through frames 1 to 3 at
		/// over 20 ms each, and after 2500 ms the body does the same at over 50 ms each, then each
		/// returns to idle.
		/// </summary>
		public void DrawChicken()
		{	
			if (timestick.Milliseconds() > 2000&&game_eye_kg==0)
			{
				game_eye_kg=1;
				timestick.Reset();
			}

			if (timestick.Milliseconds() > 20&&game_eye_kg==1)
			{
				timestick.Reset();
				eyei++;
				if (eyei > 3)
				{
					eyei = 1;
					game_eye_kg=0;
				}
			}
			if (timestick2.Milliseconds() > 2500&&game_mao_kg==0)
			{
				game_mao_kg=1;
				timestick2.Reset();
			}

			if (timestick2.Milliseconds() > 50&&game_mao_kg==1)
			{
				timestick2.Reset();
				chickeni++;
				if (chickeni > 3)
				{
					chickeni = 1;
					game_mao_kg=0;
				}
			}

			DrawImage("chicken"+chickeni, 763, 300);
			DrawImage("eye"+eyei, 821,393);
		}

		/// <summary>
		/// Creates a chicken at the cage (460, 300) in flying mode with five sprites on shared
		/// textures: heart, two fly frames and two walk frames.
		/// </summary>
		public void AddChicken(int direction)
		{

			g_count++;
			C_Chicken chicken=new C_Chicken();
			chicken.name0="h_hchicken"+g_count;
			chicken.name1="l_lchicken"+g_count;
			chicken.name2="l_rchicken"+g_count;
			chicken.name3="r_lchicken"+g_count;
			chicken.name4="r_rchicken"+g_count;
			chicken.mode=0;
			chicken.stepi=0;
			chicken.touched=0;
			chicken.x=460;
			chicken.y=300;
			chicken.stick=0;
			chicken.d=direction;
			
			
			LoadImage(spriteBaceDictionary["heart_pic"].TextureInfo,chicken.name0);
			LoadImage(spriteBaceDictionary["fly1_pic"].TextureInfo,chicken.name1);
			LoadImage(spriteBaceDictionary["fly2_pic"].TextureInfo,chicken.name2);

			// direction 1 uses the walk1/walk2 frames and direction 0 uses walk3/walk4. The chicken's
			// walking direction d keeps the same value.
			if (direction==1)
			{
				LoadImage(spriteBaceDictionary["walk1_pic"].TextureInfo,chicken.name3);
				LoadImage(spriteBaceDictionary["walk2_pic"].TextureInfo,chicken.name4);
			}
			if (direction==0)
			{
				LoadImage(spriteBaceDictionary["walk3_pic"].TextureInfo,chicken.name3);
				LoadImage(spriteBaceDictionary["walk4_pic"].TextureInfo,chicken.name4);
			}
			l_chicken.Add(chicken);
		}
		/// <summary>
		/// Side 0 spawns the egg at x 38 and any other value at x 883; GameMenu treats any x other
		/// than 38 as the right side.
		/// </summary>
		public void AddEgg(int side)
		{

			g_count++;
			C_Egg egg=new C_Egg();
			egg.name="l_legg"+g_count;
			if (side==0)egg.x=38;
			else egg.x=883;
			egg.y=182;
			LoadImage(spriteBaceDictionary["egg_pic"].TextureInfo,egg.name);
			l_egg.Add(egg);
		}

		/// <summary>
		/// Cells start inactive (kg 0) and get their colour and visibility from resetLevel.
		/// </summary>
		public void AddCell(float x,float y, int colori, int is_key)
		{
			Cell newCell=new Cell();
			newCell.x=x;
			newCell.y=y;
			newCell.colori=colori;
			newCell.is_key=is_key;
			newCell.kg=0;
			// Names come from the list count, so the cell at index i is always named celli.
			newCell.name="cell"+cell.Count;
			if (is_key == 1)
			{
				// Colour selects a frame on the 4-by-4 sheet: e.g. colour 6 passes 1 and 1.
				LoadImage(key_pic, newCell.name, 4, 4, (colori-1)/ 4, (colori-1) % 4);
			}
			else 
			{
				LoadImage(lock_pic, newCell.name, 4, 4, (colori-1)/ 4, (colori-1)%4);
			}
			cell.Add(newCell);
		}
		/// <summary>
		/// Rewrites a cell in place and swaps its sprite frame between key and lock sheets; callers
		/// pass 1-based colours.
		/// </summary>
		public void ChangeCell(int celli,int colori, int is_key, int kg)
		{
			cell[celli].is_key=is_key;
			cell[celli].colori=colori;
			cell[celli].kg=kg;
			if (cell[celli].is_key == 1)
			{
				ChangeImage(key_pic, cell[celli].name, 4, 4, (colori-1)/ 4, (colori-1) % 4);
			}
			else 
			{
				ChangeImage(lock_pic, cell[celli].name, 4, 4, (colori-1)/ 4, (colori-1)%4);
			}
		}

		//随机排序数组
		public void arrrandom(ref int[] arr)
		{
			// Swaps each position with a random index from the whole array, changing the cell
			// order in place.
			Random rd=new Random();
			int temp=0;
			int n=0;
			for (int i = 0;i <arr.Length;i++)
			{
				temp=rd.Next(0,arr.Length);
				if (temp != i)
				{
					n = arr[i];
					arr[i] = arr[temp];
					arr[temp] = n;
				}
			}
		}
		//随机设置颜色
		public void resetColors(ref int[] arr)
		{
			// After shuffling, each pair of entries gets one colour, and the key flag alternates
			// 1, 0, so every colour has one key cell and one lock cell; e.g. 4 entries give
			// colours 1, 1, 2, 2.
			arrrandom(ref arr);
			int k1 = 1;
			int k2=0;
			for(int i = 0;i < arr.Length;i ++)
			{
				if(k2==0){k2=1;}else{k2=0;}
				ChangeCell(arr[i]-1, k1, k2, 1);
				if( (i+1) % 2 == 0)
				{
					k1++;
				}
			}
		}
		//level
		public void resetLevel()
		{
			//先随机颜色
			//再随机顺序
			
			for (int i=0; i<cell.Count; i++)
			{
				// Deactivates all cells first, so only the current level's cells are shown after
				// resetColors marks them.
				cell[i].kg=0;
			}
			Random rd;
			if (cell_level == 1)
			{
				rd=new Random();
				// Next's upper bound is exclusive, so level N draws the cage colour from 1 to 2N,
				// the colours resetColors hands out for that list.
				cage_colori = rd.Next(1, 3);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list1);
			}
			if (cell_level == 2)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 5);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list2);
			}
			if (cell_level == 3)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 7);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list3);
			}
			if (cell_level == 4)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 9);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list4);
			}
			if (cell_level == 5)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 11);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list5);
			}
			if (cell_level == 6)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 13);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list6);
			}
			if (cell_level == 7)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 15);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list7);
			}
			if (cell_level == 8)
			{
				rd=new Random();
				cage_colori = rd.Next(1, 17);
				ChangeImage(cage_pic, "cage", 4, 4, (cage_colori-1)/4, (cage_colori-1)%4);
				resetColors(ref cell_list8);
			}
		}
		/// <summary>
		/// Splits num into count digits, lowest first, then gives sprite str1 the highest; e.g. 47
		/// with count 3 shows 0, 4, 7, and digits beyond count are dropped.
		/// </summary>
		public void changeNum(String str,int num,int count,Texture2D texture)
		{
			//分离数字到数组
			int[] arr=new int[count];
			for (int i=0; i<count; i++)
			{
				arr[i]=num%10;
				num=num/10;
			}
			
			for (int i=1; i<=count; i++)
			{
				ChangeImage(texture, str+i, 10, 1, arr[count-i], 0);
			}
		}
		/// <summary>
		/// Draws str1 to strcount left to right, xw pixels apart.
		/// </summary>
		public void showNum(String str,float x,float y,int count,int xw,float scale)
		{
			for (int i=1; i<=count; i++)
			{
				DrawImage(str+i, x+xw*(i-1),y,scale);
			}
		}
		/// <summary>
		/// Overwrites the score file with the best score as one line of text.
		/// </summary>
		public void Save()
		{
			System.IO.FileStream fs=new System.IO.FileStream("/Documents/score.txt",System.IO.FileMode.Create,System.IO.FileAccess.Write);
			System.IO.StreamWriter sw=new System.IO.StreamWriter(fs);
			sw.WriteLine(game_max_score);

			sw.Flush();
			sw.Close();
			fs.Close();
		}
		/// <summary>
		/// Creates the score file holding 0 if it is missing; otherwise reads its first line into
		/// game_max_score.
		/// </summary>
		public void Load()
		{
			if (System.IO.File.Exists("/Documents/score.txt") == false) {
				System.IO.FileStream fs=new System.IO.FileStream("/Documents/score.txt",System.IO.FileMode.Create,System.IO.FileAccess.Write);
				System.IO.StreamWriter sw=new System.IO.StreamWriter(fs);
				sw.WriteLine("0");
				sw.Flush();
				sw.Close();
				fs.Close();
			}
			else
			{
				System.IO.FileStream stream=new System.IO.FileStream("/Documents/score.txt",System.IO.FileMode.Open,System.IO.FileAccess.Read);
				System.IO.StreamReader sr=new System.IO.StreamReader(stream);
				sr.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
				// int.Parse throws if the first line is not a number.
				game_max_score=int.Parse(sr.ReadLine());
				sr.Close();
				stream.Close();
			}
		}
	}
}
