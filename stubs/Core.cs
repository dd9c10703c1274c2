// Stand-in for the PlayStation Mobile SDK's core (Sce.PlayStation.Core) and its device: only the
// members that the game calls, written from those calls. Nothing is drawn and nothing sounds: the
// device takes its touches from standard input and prints what its speaker and shell do (README).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using StbImageSharp;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public Vector2 Divide(Vector2 v)
		{
			return new Vector2(X / v.X, Y / v.Y);
		}
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public float A { get { return W; } set { W = value; } }
	}

	// The device itself: its clock, its folders and its output.
	static class Device
	{
		// Vsyncs since the device started; one frame is 1/60 s.
		public static int Frames;

		// "/Application/" is the program's own folder on the device.
		public static string Name(string path)
		{
			return path.StartsWith("/Application/") ? path.Substring("/Application/".Length) : path;
		}

		public static byte[] Read(string path)
		{
			string file = path.StartsWith("/Application/") ? Path.Combine(AppContext.BaseDirectory, Name(path)) : path;
			if (File.Exists(file) == false)
			{
				throw new FileNotFoundException("No such file on the device", path);
			}
			return File.ReadAllBytes(file);
		}

		public static string Number(float value)
		{
			return value.ToString("0.###", CultureInfo.InvariantCulture);
		}
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	public struct ImageSize
	{
		public int Width, Height;

		public ImageSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct ImageRect
	{
		public int X, Y, Width, Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	// An image file held as it is until Decode turns it into RGBA pixels.
	public class Image : IDisposable
	{
		byte[] file;
		byte[] pixels;

		public ImageSize Size { get; private set; }

		public Image(string filename)
		{
			file = Device.Read(filename);
		}

		public Image(byte[] buffer)
		{
			file = buffer;
		}

		public void Decode()
		{
			ImageResult result = ImageResult.FromMemory(file, ColorComponents.RedGreenBlueAlpha);
			pixels = result.Data;
			Size = new ImageSize(result.Width, result.Height);
		}

		public Image Crop(ImageRect rect)
		{
			Image image = new Image((byte[])null);
			image.Size = new ImageSize(rect.Width, rect.Height);
			image.pixels = new byte[rect.Width * rect.Height * 4];
			for (int y = 0; y < rect.Height; y++)
			{
				Array.Copy(pixels, ((rect.Y + y) * Size.Width + rect.X) * 4, image.pixels, y * rect.Width * 4, rect.Width * 4);
			}
			return image;
		}

		public byte[] ToBuffer()
		{
			return pixels;
		}

		public void Dispose()
		{
			file = null;
			pixels = null;
		}
	}
}

namespace Sce.PlayStation.Core.Graphics
{
	public enum PixelFormat
	{
		Rgba
	}

	public class Texture2D
	{
		// The file relative to the program's folder, or null for a texture made from pixels.
		public readonly string FileName;
		public readonly int Width, Height;
		public byte[] Pixels;

		public Texture2D(string fileName, bool mipmap)
		{
			Sce.PlayStation.Core.Imaging.Image image = new Sce.PlayStation.Core.Imaging.Image(fileName);
			image.Decode();
			FileName = Device.Name(fileName);
			Width = image.Size.Width;
			Height = image.Size.Height;
			Pixels = image.ToBuffer();
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format)
		{
			Width = width;
			Height = height;
		}

		public void SetPixels(int level, byte[] pixels)
		{
			Pixels = pixels;
		}
	}
}

namespace Sce.PlayStation.Core.Audio
{
	// A player on the device's speaker, which prints each thing that it does.
	public class SoundPlayer : IDisposable
	{
		readonly string name;
		bool playing;
		float volume = 1.0f;

		internal SoundPlayer(string name)
		{
			this.name = name;
		}

		public bool Loop { get; set; }

		public float Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				if (playing)
				{
					Console.WriteLine("sound volume " + name + " " + Volume.ToString("0.00", CultureInfo.InvariantCulture));
				}
			}
		}

		public void Play()
		{
			playing = true;
			Console.WriteLine("sound play " + name + " volume " + Volume.ToString("0.00", CultureInfo.InvariantCulture) + (Loop ? " loop" : " once"));
		}

		public void Stop()
		{
			if (playing)
			{
				Console.WriteLine("sound stop " + name);
			}
			playing = false;
		}

		public void Dispose()
		{
			Stop();
		}
	}

	public class BgmPlayer : SoundPlayer
	{
		internal BgmPlayer(string name) : base(name)
		{
		}
	}

	public class Sound : IDisposable
	{
		protected readonly string name;

		public Sound(string filename)
		{
			Device.Read(filename);
			name = Device.Name(filename);
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(name);
		}

		// The file is only checked when it is opened and not held, so there is nothing to release.
		public void Dispose()
		{
		}
	}

	public class Bgm : Sound
	{
		public Bgm(string filename) : base(filename)
		{
		}

		public new BgmPlayer CreatePlayer()
		{
			return new BgmPlayer(name);
		}
	}
}

namespace Sce.PlayStation.Core.Input
{
	// The device's touch panel: one finger, in screen pixels (origin top-left, y down), set at the
	// start of each frame.
	public static class Touch
	{
		public static bool Down, WasDown;
		public static float X, Y;

		public static void Set(bool down, float x, float y)
		{
			WasDown = Down;
			Down = down;
			X = x;
			Y = y;
		}
	}
}

namespace Sce.PlayStation.Core.Environment
{
	public static class Shell
	{
		public struct Action
		{
			internal string Url;

			public static Action BrowserAction(string url)
			{
				Action action = new Action();
				action.Url = url;
				return action;
			}
		}

		public static void Execute(ref Action action)
		{
			Console.WriteLine("browser " + action.Url);
		}
	}

	// The system's events: on this device, the commands that a user types (README). Each call
	// starts one frame, reading commands until one of them runs frames.
	public static class SystemEvents
	{
		static int frames;
		static bool down;
		static float x, y;
		static string next;

		public static void CheckEvents()
		{
			while (frames == 0)
			{
				string line = next ?? Console.ReadLine();
				next = null;
				if (line == null)
				{
					// The system closes the app, giving its threads a moment to finish.
					System.Threading.Thread.Sleep(200);
					System.Environment.Exit(0);
				}
				string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				try
				{
					if (words[0] == "down" || words[0] == "tap")
					{
						x = float.Parse(words[1], CultureInfo.InvariantCulture);
						y = float.Parse(words[2], CultureInfo.InvariantCulture);
						down = true;
						frames = 1;
						next = words[0] == "tap" ? "up" : null;
					}
					else if (words[0] == "up")
					{
						down = false;
						frames = 1;
					}
					else if (words[0] == "wait")
					{
						frames = checked((int)uint.Parse(words[1]));
					}
					else if (words[0] == "screen")
					{
						StringBuilder screen = new StringBuilder("screen frame " + Device.Frames + "\n");
						Director.Instance.CurrentScene.Draw(screen);
						Console.Write(screen.Append('\n').ToString());
					}
					else
					{
						throw new FormatException();
					}
				}
				catch (Exception)
				{
					Console.Error.WriteLine("cannot read: " + line);
				}
			}
			frames--;
			Touch.Set(down, x, y);
		}
	}
}
