using System;
using System.Collections.Generic;
using System.Threading;
using Sce.PlayStation.Core.Audio;

namespace JALRIVIA.Bace
{
	/// <summary>
	/// Plays the sound effects and the music off the game's thread. Each call only queues its
	/// request and returns at once; update carries the requests out in order.
	/// </summary>
	public class SoundManager
	{
		string seFolder;
		string bgmFolder;
		Queue<Action> requests;
		Dictionary<string, SoundPlayer> sounds;
		Bgm bgm;
		BgmPlayer music;

		public SoundManager(string seFolder, string bgmFolder)
		{
			this.seFolder = seFolder;
			this.bgmFolder = bgmFolder;
			requests = new Queue<Action>();
			sounds = new Dictionary<string, SoundPlayer>();
		}

		void Request(Action request)
		{
			lock (requests)
			{
				requests.Enqueue(request);
			}
		}

		public void SoundPlay(string name, int volume, bool loop)
		{
			Request(delegate
			{
				if (sounds.ContainsKey(name) == false)
				{
					sounds[name] = new Sound(seFolder + name).CreatePlayer();
				}
				// Playing a name again starts it again from the beginning.
				sounds[name].Stop();
				sounds[name].Volume = volume / 100.0f;
				sounds[name].Loop = loop;
				sounds[name].Play();
			});
		}

		// A name that never played, or null, does nothing.
		public void MuteSound(string name)
		{
			Request(delegate
			{
				if (name != null && sounds.ContainsKey(name))
				{
					sounds[name].Volume = 0.0f;
				}
			});
		}

		public void SoundStop(string name)
		{
			Request(delegate
			{
				if (name != null && sounds.ContainsKey(name))
				{
					sounds[name].Stop();
				}
			});
		}

		public void MusicPlay(string name, int volume, bool loop)
		{
			MusicStop();
			Request(delegate
			{
				bgm = new Bgm(bgmFolder + name);
				music = bgm.CreatePlayer();
				music.Volume = volume / 100.0f;
				music.Loop = loop;
				music.Play();
			});
		}

		public void MusicStop()
		{
			Request(delegate
			{
				if (music != null)
				{
					music.Dispose();
					music = null;
					bgm.Dispose();
				}
			});
		}

		// Runs on its own thread for the life of the game.
		public void update()
		{
			while (true)
			{
				Action request = null;
				lock (requests)
				{
					if (requests.Count > 0)
					{
						request = requests.Dequeue();
					}
				}
				if (request == null)
				{
					Thread.Sleep(1);
				}
				else
				{
					request();
				}
			}
		}
	}
}
