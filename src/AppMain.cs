using System;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace JALRIVIA
{
	public class AppMain
	{
		public static void Main(string[] args)
		{
			// GameBase's constructor uses the scene's camera and the scheduler, so the Director
			// comes first.
			Director.Initialize();
			Game.Instance = new Game();
			Game.Instance.LoadContent();
			Director.Instance.RunWithScene(Game.Instance.scene);

			while (true)
			{
				SystemEvents.CheckEvents();
				Director.Instance.Update();
				Director.Instance.Render();
			}
		}
	}
}
