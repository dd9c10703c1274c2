/*
 * Supplies a base scene node for a game that keeps named sprites in a Scene, plays sound, and has
 * its UpdateFrame called by the engine scheduler. Sprites are loaded hidden from files, cropped
 * files, encoded bytes, textures or tile grids, and a name is then shown with DrawImage, which
 * flips y against 544 so callers measure y downward from the top. Sound goes two ways: a
 * SoundManager whose update loop runs on a background thread (PlayBGM, PlaySE, StopSE), and Bgm
 * players kept in MusicDictionary (PlayMusic, StopAllMusic). The tile ChangeImage and the
 * TextureInfo LoadImage replace a sprite under an existing name; the other loaders use
 * Dictionary.Add and throw on a duplicate name. C_Chicken, C_Egg and Cell are plain field holders
 * with no behavior.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using JALRIVIA.Bace;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace JALRIVIA
{
	/// <summary>
	/// Plain mutable holder of a position, five integer fields and five name strings; nothing in
	/// this class reads or writes them.
	/// </summary>
	public class C_Chicken
	{
		public float x, y;
		public int stepi;
		public int touched;
		public int mode;
		public int d;
		public int stick;
		public string name0, name1, name2, name3, name4;
	}

	public class C_Egg
	{
		public float x,y;
		public string name;
	}
	
	/// <summary>
	/// Plain holder of a position, three integer fields and a name.
	/// </summary>
	public class Cell
	{
		public float x, y;
		public int colori;
		public int is_key;
		public int kg;
		public string name;
	}
	
    /// <summary>
    /// Json用 クラス
    /// </summary>
    public class Person
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }
    }

	public class GameBase : Node
	{
        public static Game Instance = null;
        /// <summary>
        /// Field initializers run before the constructor body, so the schedule interval is 1/60 s
        /// (about 0.0167). Changing this value later, even in a subclass constructor, does not
        /// reschedule UpdateFrame.
        /// </summary>
        public float GameFrame = 60f;

		/// <summary>
		/// Each name maps to a sprite that the loaders also add as a child of scene, so removal
		/// must update both.
		/// </summary>
		public Dictionary<string, SpriteBase> spriteBaceDictionary;
		public Dictionary<string, SoundPlayer> SoundDictionary;
        public Dictionary<string, BgmPlayer> MusicDictionary;
        /// <summary>
        /// Holds the Bgm behind the current MusicDictionary player so StopAllMusic can dispose it.
        /// </summary>
        Bgm bgm;

		public string mp3name;

		public SoundManager soundManager;
		public System.Threading.Thread soundThread;
		/// <summary>
		/// Ten slots indexed by the num passed to PlaySE; StopSE reads the name back from the same
		/// slot, so num must be 0 to 9.
		/// </summary>
		public string[] soundName;


		public GameBase()
		{
			soundManager = new SoundManager("/Application/se/","/Application/bgm/");
			// The SoundManager update loop runs on its own thread; IsBackground keeps that thread
			// from holding the process open at exit.
			soundThread = new System.Threading.Thread(soundManager.update);
			soundThread.IsBackground = true;
			soundThread.Start();

			soundName = new string[10];
			
			scene = new Scene();
			World = new Layer();
			spriteBaceDictionary = new Dictionary<string, SpriteBase>();
			SoundDictionary = new Dictionary<string, SoundPlayer>();
			MusicDictionary = new Dictionary<string, BgmPlayer>();

			scene.Camera.SetViewFromViewport();

			// Registers the virtual UpdateFrame, so a subclass override is what the scheduler
			// calls each tick.
			Scheduler.Instance.Schedule(this, UpdateFrame, 1.0f/GameFrame);

			timestick = new Sce.PlayStation.HighLevel.GameEngine2D.Base.Timer();
			timestick2 = new Sce.PlayStation.HighLevel.GameEngine2D.Base.Timer();
			timestick3 = new Sce.PlayStation.HighLevel.GameEngine2D.Base.Timer();
		}

		public virtual void LoadContent(){}

		public virtual void UpdateFrame(float dt){}
		
		public Sce.PlayStation.HighLevel.GameEngine2D.Base.Timer timestick;
		public Sce.PlayStation.HighLevel.GameEngine2D.Base.Timer timestick2;
		public Sce.PlayStation.HighLevel.GameEngine2D.Base.Timer timestick3;

		public void ChangeImage(TextureInfo info,string name)
		{
			// Only the texture is swapped; the quad size set when the sprite was loaded stays, and
			// an unknown name throws KeyNotFoundException.
			spriteBaceDictionary[name].TextureInfo = info;
		}

		/// <summary>
		/// Sprites stay in the scene and the dictionary, so DrawImage can show them again without
		/// reloading.
		/// </summary>
		public void ScreenClear()
		{
			foreach(string key in spriteBaceDictionary.Keys)
			{
				spriteBaceDictionary[key].Visible = false;
			}
			
		}

		/// <summary>
		/// The path is relative to /Application/gamepic/. The sprite starts hidden at (0, 544),
		/// which is the top-left corner in DrawImage's y-down terms.
		/// </summary>
		public void LoadImage(string path, string name)
		{
			string path1 = "/Application/gamepic/";
			Texture2D texture = new Texture2D( path1 + path ,false);
		
			TextureInfo info = new TextureInfo(texture);
			SpriteUV sprite = new SpriteUV(info);
			sprite.Quad.S = info.TextureSizef;
			sprite.CenterSprite(TRS.Local.TopLeft);
			sprite.Position = new Vector2( 0, 544.0f);

			spriteBaceDictionary.Add(name, sprite);
			scene.AddChild(spriteBaceDictionary[name]);
			spriteBaceDictionary[name].Visible = false;
		}
		
		/// <summary>
		/// Copies the rectangle dx, dy, dw, dh in source pixels into a new RGBA texture; for
		/// example (32, 0, 32, 32) yields a 32x32 texture taken from the second 32-pixel column.
		/// </summary>
		public void LoadImage(string path, string name, int dx, int dy, int dw, int dh)
		{
			string path1 = "/Application/gamepic/";

			Image image = new Image(path1 + path );
			image.Decode();
			// The rectangle is cropped once, for both the size and the pixels.
			Image crop = image.Crop(new Sce.PlayStation.Core.Imaging.ImageRect( dx, dy, dw, dh));
			Texture2D texture = new Texture2D(crop.Size.Width, crop.Size.Height,false,Sce.PlayStation.Core.Graphics.PixelFormat.Rgba);
			texture.SetPixels(0, crop.ToBuffer());
			// The decoded image and its crop are released only after the pixels have been copied
			// into the texture.
			crop.Dispose();
			image.Dispose();
	
			TextureInfo info = new TextureInfo(texture);
			SpriteUV sprite = new SpriteUV(info);
			sprite.Quad.S = info.TextureSizef;
			sprite.CenterSprite(TRS.Local.TopLeft);
			sprite.Position = new Vector2( 0, 544.0f);
			spriteBaceDictionary.Add(name, sprite);
			scene.AddChild(spriteBaceDictionary[name]);
			spriteBaceDictionary[name].Visible = false;
		}
		
		
        /// <summary>
        /// Splits t2d into a wn by hn grid and shows tile (wi, hi). The quad is one cell in size: a
        /// 256x128 texture with wn=4 and hn=2 gives a 64x64 quad. Unlike the SpriteUV loaders, this
        /// sets no position, so callers place the sprite with DrawImage.
        /// </summary>
        public void ChangeImage(Texture2D t2d, string name, int wn, int hn, int wi, int hi)
        {
            if (spriteBaceDictionary.ContainsKey(name) == true)
            {
                scene.RemoveChild(spriteBaceDictionary[name], true);
                spriteBaceDictionary.Remove(name);
            }
            TextureInfo info = new TextureInfo(t2d, new Vector2i( wn, hn), TRS.Quad0_1);
            SpriteTile sprite = new SpriteTile(info, new Sce.PlayStation.HighLevel.GameEngine2D.Base.Vector2i(wi, hi));
            sprite.Quad.S = info.TextureSizef.Divide(new Vector2(wn, hn));
            sprite.CenterSprite(Sce.PlayStation.HighLevel.GameEngine2D.Base.TRS.Local.TopLeft);

            spriteBaceDictionary.Add(name, sprite );
            scene.AddChild(spriteBaceDictionary[name]);
            spriteBaceDictionary[name].Visible = false;
        }
        
        /// <summary>
        /// Same tile setup as the tile ChangeImage, but without removing an existing entry, so a
        /// duplicate name throws at Add.
        /// </summary>
        public void LoadImage(Texture2D t2d, string name, int wn, int hn, int wi, int hi)
        {
            TextureInfo info = new TextureInfo(t2d, new Vector2i( wn, hn), TRS.Quad0_1);
            SpriteTile sprite = new SpriteTile(info, new Sce.PlayStation.HighLevel.GameEngine2D.Base.Vector2i(wi, hi));
            sprite.Quad.S = info.TextureSizef.Divide(new Vector2(wn, hn));
            sprite.CenterSprite(Sce.PlayStation.HighLevel.GameEngine2D.Base.TRS.Local.TopLeft);

            spriteBaceDictionary.Add(name, sprite );
            scene.AddChild(spriteBaceDictionary[name]);
            spriteBaceDictionary[name].Visible = false;
        }
        
        public void LoadImage(TextureInfo info, string name)
        {
           
            if (spriteBaceDictionary.ContainsKey(name) == true)
            {
                scene.RemoveChild(spriteBaceDictionary[name], true);
                spriteBaceDictionary.Remove(name);
            }
            SpriteUV sprite = new SpriteUV(info);
            sprite.Quad.S = info.TextureSizef;
            sprite.CenterSprite(Sce.PlayStation.HighLevel.GameEngine2D.Base.TRS.Local.TopLeft);
            sprite.Position = new Vector2( 0, 544.0f);
            spriteBaceDictionary.Add(name, sprite );
            scene.AddChild(spriteBaceDictionary[name]);
            spriteBaceDictionary[name].Visible = false;
        }


        /// <summary>
        /// byData holds encoded image data, decoded here the same way a file would be.
        /// </summary>
        public void LoadImage(byte[] byData, string name)
        {

            Image image = new Image(byData);
            image.Decode();
            Texture2D texture = new Texture2D(image.Size.Width, image.Size.Height , false, PixelFormat.Rgba);
            texture.SetPixels(0, image.ToBuffer());
            image.Dispose();
            
            TextureInfo info = new TextureInfo(texture);
            SpriteUV sprite = new SpriteUV(info);
            sprite.Quad.S = info.TextureSizef;
            sprite.CenterSprite(TRS.Local.TopLeft);
            sprite.Position = new Vector2( 0, 544.0f);
            
            spriteBaceDictionary.Add(name, sprite );
            scene.AddChild(spriteBaceDictionary[name]);
            spriteBaceDictionary[name].Visible = false;
        }

        public void DrawImage(string name, float x, float y)
        {

           
            // DrawImage("a", 100, 50) places the sprite's top-left at (100, 494), 50 units below
            // the top edge.
            spriteBaceDictionary[name].Position = new Vector2(x, 544.0f - y);

            spriteBaceDictionary[name].Visible = true;
           
        }
		
		public void DrawImage(string name, float x, float y, float scale)
        {

            
            spriteBaceDictionary[name].Position = new Vector2(x, 544.0f - y);

            spriteBaceDictionary[name].Visible = true;
            // The scale remains on the sprite, and the overload without scale does not reset it.
            spriteBaceDictionary[name].Scale = new Vector2( scale, scale );
        }
		
		
		
 		public void FreeImage(string name)
        {

			if (spriteBaceDictionary.ContainsKey(name) == true)
			{
				// The true argument asks the scene to clean up the removed child; an unknown name
				// is ignored.
				scene.RemoveChild(spriteBaceDictionary[name], true);
				spriteBaceDictionary.Remove(name);
			}
        }

        /// <summary>
        /// BGMを全て止める
        /// </summary>
        public void StopAllMusic()
        {
            foreach (KeyValuePair<string, BgmPlayer> music in MusicDictionary)
            {
                music.Value.Stop();
                music.Value.Dispose();
            }
            MusicDictionary.Clear();
            if (bgm != null) bgm.Dispose();
        }

        /// <summary>
        /// BGMを再生する
        /// </summary>
        public void PlayMusic(string path, string name)
        {
            // Only one music track plays at a time; every earlier player and its music are stopped
            // and disposed before the new one starts.
            StopAllMusic();
            bgm = new Bgm(path);


            // Keyed by name, but after StopAllMusic this is the only entry. The volume is set
            // after Play starts.
            MusicDictionary[name] = bgm.CreatePlayer();
            MusicDictionary[name].Loop = true;
            MusicDictionary[name].Play();
            MusicDictionary[name].Volume = 0.5f;
        }
		

        /// <summary>
        /// Keys are only read inside the loop, and the dictionary is cleared afterwards, so
        /// enumeration is not disturbed.
        /// </summary>
        public void AllClear()
        {
            foreach (string key in spriteBaceDictionary.Keys)
            {
                scene.RemoveChild(spriteBaceDictionary[key], true);
            }
            spriteBaceDictionary.Clear();
        }

        /// <summary>
        /// Sprites leave the scene without cleanup but remain in the dictionary, so ImageToScreen
        /// can add them back.
        /// </summary>
        public void ImageClear()
        {
            foreach (string key in spriteBaceDictionary.Keys)
            {
                scene.RemoveChild(spriteBaceDictionary[key], false);

            }
        }

        public void ImageToScreen(string name, float x, float y)
        {
            spriteBaceDictionary[name].Position = new Vector2(x, 544.0f - y);
            spriteBaceDictionary[name].Visible = true;
            scene.AddChild(spriteBaceDictionary[name]);
        }


        //----自作メソッド----->
        public static Vector4 Color(byte r, byte g, byte b, byte a = 0xff)
        {
            // Maps each byte from 0..255 to 0..1; Color(255, 128, 0) gives (1, about 0.502, 0, 1).
            return new Vector4(
                r / 255.0f,
                g / 255.0f,
                b / 255.0f,
                a / 255.0f);
        }
		
		public Scene scene{get;set;}

		public Layer World{ get; set; }
		
		//音楽
		public void PlayBGM(string str){
			// Plays the named track at volume 100, looping.
			soundManager.MusicPlay(str,100,true);
		}
		public void StopBGM(){
			soundManager.MusicStop();
		}
		public void PlaySE(string str,int num){
			soundName[num] = str;
			// Slot 0 loops its sound and every other slot plays once, all at volume 70.
			if( num == 0 )
			soundManager.SoundPlay(str, 70 ,true);
			else
			soundManager.SoundPlay(str, 70 ,false);
		}
		public void StopSE(int num){
			// The sound is muted and then stopped by the name stored in that slot; a slot never
			// filled by PlaySE holds null.
			soundManager.MuteSound(soundName[num]);
			soundManager.SoundStop(soundName[num]);
			System.Console.WriteLine(soundName[num]);
		}
		
		public bool IfInCircle(float x, float y, float x2, float y2, float r){
			// The test is strict and squared, so a point on the rim counts as outside: (3, 4)
			// against centre (0, 0) with r = 5 gives 25 < 25, which is false.
			if( (x-x2)*(x-x2)+(y-y2)*(y-y2) < r*r )
				return true;
			else
				return false;
		}
	}
	
}
