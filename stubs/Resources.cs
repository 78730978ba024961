// Stand-in for the Unity engine: loads Resources/<path>.txt beside the program; an audio clip is a blank placeholder of that name.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(AudioClip)) return new AudioClip(Path.GetFileName(path)) as T;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file)) return null;
			return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
		}
	}
}
