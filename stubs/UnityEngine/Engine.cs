// Stand-in for Unity (not here): time, input, camera, screen, application, PlayerPrefs, Resources,
// assets and the plain components that the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// A settable field here (Host sets 0.02 for FixedUpdate); Unity's is a read-only property.
		/// </summary>
		public static float deltaTime = 1f / 60f;

		/// <summary>
		/// Fixed at 1/60; Unity smooths measured frame times.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return 1f / 60f; }
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		public static Vector3 mousePosition
		{
			get { return Camera.main.WorldToScreenPoint(Host.mouse); }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Host.keys.Contains(key);
		}
	}

	/// <summary>Orthographic, looking down z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 8f;

		public static Camera main
		{
			get { return (Camera)Host.behaviours.FirstOrDefault(b => b is Camera && b.isActiveAndEnabled); }
		}

		float pixelsPerUnit
		{
			get { return Screen.height / (2f * orthographicSize); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / pixelsPerUnit, c.y + (p.y - Screen.height / 2f) / pixelsPerUnit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * pixelsPerUnit + Screen.width / 2f, (p.y - c.y) * pixelsPerUnit + Screen.height / 2f, p.z - c.z);
		}
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;

		public static float dpi
		{
			get { return 400f; }
		}

		/// <summary>
		/// Applies at once and ignores fullscreen; Unity switches after the current frame.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		/// <summary>GAME_DATA_DIR, else ./save; made when missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : dir;
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>
		/// Only sets Host.QuitAsked, which stops Host.Run; Unity closes the player.
		/// </summary>
		public static void Quit()
		{
			Host.QuitAsked = true;
		}

		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
		}
	}

	/// <summary>Kept in the file "prefs" in persistentDataPath, a key and its value a line.</summary>
	public static class PlayerPrefs
	{
		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "prefs"); }
		}

		static Dictionary<string, string> Read()
		{
			Dictionary<string, string> prefs = new Dictionary<string, string>();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
						prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
			return prefs;
		}

		/// <summary>
		/// Writes the file on each set; Unity holds prefs in memory until quit or Save.
		/// </summary>
		static void Write(string key, string value)
		{
			Dictionary<string, string> prefs = Read();
			prefs[key] = value;
			File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "\t" + p.Value));
		}

		public static bool HasKey(string key)
		{
			return Read().ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string value;
			int result;
			return Read().TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Write(key, value.ToString());
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Read().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Write(key, value);
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>Reads the Resources folder beside the program: Sprite from .png, TextAsset from
	/// .txt, AudioClip from .wav.</summary>
	public static class Resources
	{
		static string PathOf(string path)
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
		}

		static string Extension(Type type)
		{
			return type == typeof(Sprite) ? ".png" : type == typeof(AudioClip) ? ".wav" : ".txt";
		}

		static T Make<T>(string file) where T : Object
		{
			T asset = (T)Activator.CreateInstance(typeof(T));
			asset.name = Path.GetFileNameWithoutExtension(file);
			if (asset is TextAsset text)
				text.text = File.ReadAllText(file);
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			string file = PathOf(path) + Extension(typeof(T));
			return File.Exists(file) ? Make<T>(file) : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = PathOf(path);
			if (!Directory.Exists(dir))
				return new T[0];
			return Directory.GetFiles(dir, "*" + Extension(typeof(T))).OrderBy(f => f, StringComparer.Ordinal).Select(Make<T>).ToArray();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class Animation : Behaviour
	{
		public int playCount;

		/// <summary>
		/// Always returns true; Unity returns false when no default clip can play.
		/// </summary>
		public bool Play()
		{
			playCount++;
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip)
		{
			if (clip)
				Host.Sounds.Add(clip.name);
		}
	}
}
