// Stand-in for the PlayStation Mobile SDK's GameEngine2D: only the members that the game calls,
// written from those calls. It draws nothing: the device's `screen` command lists what the scene
// shows (README).
using System;
using System.Collections.Generic;
using System.Text;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public struct Vector2i
	{
		public int X, Y;

		public Vector2i(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	// Translation and size of a quad.
	public struct TRS
	{
		public Vector2 T, S;

		public static readonly TRS Quad0_1 = new TRS { S = new Vector2(1, 1) };

		public static class Local
		{
			public static readonly Vector2 TopLeft = new Vector2(0, 1);
		}
	}

	// Reads the device clock, which moves on 1/60 s at each vsync.
	public class Timer
	{
		int start;

		public Timer()
		{
			Reset();
		}

		public void Reset()
		{
			start = Device.Frames;
		}

		public double Milliseconds()
		{
			return (Device.Frames - start) * 1000.0 / 60.0;
		}
	}
}

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Node
	{
		public readonly List<Node> Children = new List<Node>();
		public bool Visible = true;
		public Vector2 Position;
		public Vector2 Scale = new Vector2(1, 1);

		public Camera2D Camera { get; protected set; }

		public void AddChild(Node child)
		{
			Children.Add(child);
		}

		public void RemoveChild(Node child, bool doCleanup)
		{
			Children.Remove(child);
		}

		// Lists what the screen shows of this node: a line for each visible sprite, in drawing order.
		internal void Draw(StringBuilder screen)
		{
			if (Visible == false)
			{
				return;
			}
			SpriteBase sprite = this as SpriteBase;
			if (sprite != null)
			{
				Texture2D texture = sprite.TextureInfo.Texture;
				screen.Append(texture.FileName ?? "pixels " + texture.Width + "x" + texture.Height);
				if (sprite is SpriteTile)
				{
					screen.Append(" tile " + ((SpriteTile)sprite).TileIndex2D.X + " " + ((SpriteTile)sprite).TileIndex2D.Y);
				}
				// The top-left corner of the quad, from the scene's y up to the screen's y down.
				float left = Position.X + Scale.X * sprite.Quad.T.X;
				float top = Position.Y + Scale.Y * (sprite.Quad.T.Y + sprite.Quad.S.Y);
				screen.Append(" " + Device.Number(left) + " " + Device.Number(544.0f - top));
				if (Scale.X != 1.0f)
				{
					screen.Append(" scale " + Device.Number(Scale.X));
				}
				if (sprite.Color.A != 1.0f)
				{
					screen.Append(" alpha " + Device.Number(sprite.Color.A));
				}
				screen.Append('\n');
			}
			foreach (Node child in Children)
			{
				child.Draw(screen);
			}
		}
	}

	public class Scene : Node
	{
		public Scene()
		{
			Camera = new Camera2D();
		}
	}

	public class Layer : Node
	{
	}

	public class Camera2D
	{
		float height;

		// The view becomes the screen in pixels, y up from its bottom edge.
		public void SetViewFromViewport()
		{
			height = 544.0f;
		}

		public Vector2 GetTouchPos(int nth)
		{
			return new Vector2(Touch.X, height - Touch.Y);
		}
	}

	public class TextureInfo
	{
		public readonly Texture2D Texture;
		public readonly Vector2i NumTiles;
		public readonly Vector2 TextureSizef;

		public TextureInfo(Texture2D texture) : this(texture, new Vector2i(1, 1), TRS.Quad0_1)
		{
		}

		public TextureInfo(Texture2D texture, Vector2i numTiles, TRS source)
		{
			Texture = texture;
			NumTiles = numTiles;
			TextureSizef = new Vector2(texture.Width, texture.Height);
		}
	}

	public class SpriteBase : Node
	{
		public TRS Quad;
		public Vector4 Color = new Vector4(1, 1, 1, 1);
		public TextureInfo TextureInfo;

		public SpriteBase(TextureInfo info)
		{
			TextureInfo = info;
		}

		// Moves the quad so that the pivot (0,0 bottom-left to 1,1 top-right) is at the node's origin.
		public void CenterSprite(Vector2 pivot)
		{
			Quad.T = new Vector2(-Quad.S.X * pivot.X, -Quad.S.Y * pivot.Y);
		}
	}

	public class SpriteUV : SpriteBase
	{
		public SpriteUV(TextureInfo info) : base(info)
		{
		}
	}

	public class SpriteTile : SpriteBase
	{
		public Vector2i TileIndex2D;

		public SpriteTile(TextureInfo info, Vector2i index) : base(info)
		{
			TileIndex2D = index;
		}
	}

	public class Scheduler
	{
		public static Scheduler Instance { get; internal set; }

		readonly List<Action<float>> functions = new List<Action<float>>();

		public void Schedule(Node target, Action<float> function, float interval)
		{
			functions.Add(function);
		}

		internal void Update(float dt)
		{
			foreach (Action<float> function in functions)
			{
				function(dt);
			}
		}
	}

	public class Director
	{
		public static Director Instance { get; private set; }

		public Scene CurrentScene { get; private set; }

		public static void Initialize()
		{
			Instance = new Director();
			Scheduler.Instance = new Scheduler();
		}

		public void RunWithScene(Scene scene)
		{
			CurrentScene = scene;
		}

		// Calls each scheduled function once a frame.
		public void Update()
		{
			Scheduler.Instance.Update(1.0f / 60.0f);
		}

		// Ends the frame at the next vsync, which moves the device clock on 1/60 s.
		public void Render()
		{
			Device.Frames++;
		}
	}

	public static class Input2
	{
		public class TouchData
		{
			public bool Down { get { return Touch.Down; } }
			public bool Press { get { return Touch.Down && Touch.WasDown == false; } }
			public bool Release { get { return Touch.Down == false && Touch.WasDown; } }
		}

		public static readonly TouchData Touch00 = new TouchData();
	}
}
