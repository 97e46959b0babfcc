// Stand-in for Unity's services that the game calls: time, log, random, keys, PlayerPrefs (kept in
// a file), sound and analytics (printed), UI text and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// max is excluded
		public static int Range(int min, int max) => generator.Next(min, max);

		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}

	public enum KeyCode
	{
		LeftArrow,
		RightArrow
	}

	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

		// host call: the key goes down in the next frame
		public static void Press(KeyCode key)
		{
			pressed.Add(key);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> values = new Dictionary<string, int>();
		static string file;

		// host call: the file the settings are kept in between runs, one key=value a line
		public static void Load(string path)
		{
			file = path;
			values.Clear();
			if (File.Exists(path))
				foreach (string[] pair in File.ReadAllLines(path).Select(l => l.Split('=')).Where(p => p.Length == 2))
					values[pair[0]] = int.Parse(pair[1]);
		}

		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out int value) ? value : defaultValue;

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static void DeleteAll()
		{
			values.Clear();
		}

		public static void Save()
		{
			File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Console.WriteLine("sound " + clip.name + " at " + volumeScale);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Console.WriteLine("analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Additive
	}

	public class Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static int sceneCount => Host.scenes.Count;

		public static Scene GetSceneAt(int index) => Host.scenes[index];

		// loads at once with the registered builder (a scene with none loads empty); Awake and
		// OnEnable run once all its objects are made
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Scene scene = new Scene { name = sceneName };
			Host.scenes.Add(scene);
			Host.loading = scene;
			if (Host.builders.TryGetValue(sceneName, out Action build)) build();
			Host.loading = null;
			Behaviour[] loaded = Host.pending.ToArray();
			Host.pending.Clear();
			foreach (Behaviour behaviour in loaded) behaviour.pending = false;
			foreach (Behaviour behaviour in loaded) behaviour.Refresh();
			return new AsyncOperation();
		}

		// unloads the first loaded scene of that name and destroys its objects
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			Scene scene = Host.scenes.First(s => s.name == sceneName);
			Host.scenes.Remove(scene);
			foreach (GameObject g in Host.objects.Where(g => g.scene == scene).ToArray()) g.Destroy();
			return new AsyncOperation();
		}
	}
}
