// The start: does the Unity player's part. Loads the Intro scene and plays the game from commands
// typed one a line (the README lists them); each command runs one frame after it.
using System;
using System.Globalization;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.LoadScene("Intro");
		string line;
		while (!Host.QuitAsked && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			if (words[0] == "quit")
				return;
			try
			{
				if (!Run(words))
					continue;
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("cannot read: " + line);
				continue;
			}
			Host.Frame();
		}
		if (Host.QuitAsked)
			Console.WriteLine("the game quit");
	}

	/// <summary>Gives one command to the game; false when no frame should follow it.</summary>
	static bool Run(string[] words)
	{
		float x = words.Length > 2 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0f;
		float y = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0f;
		switch (words[0])
		{
			case "wait":
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				return false;
			case "down":
				Host.MouseDown(x, y);
				return true;
			case "move":
				Host.MouseMove(x, y);
				return true;
			case "up":
				Host.MouseUp(x, y);
				return true;
			case "tap":
				Host.MouseDown(x, y);
				Host.Frame();
				Host.MouseUp(x, y);
				return true;
			case "key":
				Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				return true;
			case "click":
				if (!Host.Click(words[1]))
					Console.WriteLine("no active button " + words[1]);
				return true;
			case "show":
				Show();
				return false;
		}
		Console.WriteLine("unknown command " + words[0]);
		return false;
	}

	/// <summary>The scene's name, then each active object with a text: its path, world position and
	/// text; each active sprite: its path, world position and sprite's name; the result stars; the
	/// sounds played and addresses opened since the last show; the banners and interstitials.</summary>
	static void Show()
	{
		Console.WriteLine("scene " + Host.SceneName);
		foreach (GameObject go in Host.SceneObjects)
		{
			if (!go.activeInHierarchy)
				continue;
			Text text = go.GetComponent<Text>();
			TextMesh mesh = go.GetComponent<TextMesh>();
			SkeletonGraphic star = go.GetComponent<SkeletonGraphic>();
			string shown = text != null ? text.text : mesh != null ? mesh.text : star != null ? "[" + star.AnimationState.animationName + "]" : null;
			if (shown != null)
				Line(go, shown);
			SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
			Image image = go.GetComponent<Image>();
			Sprite sprite = renderer != null ? renderer.sprite : image != null ? image.sprite : null;
			if (renderer != null || sprite != null)
				Line(go, "sprite " + (sprite != null ? sprite.name : "-"));
		}
		Console.WriteLine("  sounds: " + string.Join(" ", Host.Sounds));
		Host.Sounds.Clear();
		Console.WriteLine("  opened: " + string.Join(" ", Host.OpenedUrls));
		Host.OpenedUrls.Clear();
		TORREREN_AppHelper helper = TORREREN_AppHelper.Instance;
		Console.WriteLine("  banner top " + (helper.bannerTop ? "shown" : "hidden") + ", bottom " + (helper.bannerBottom ? "shown" : "hidden") + ", interstitials " + helper.interstitials);
	}

	static void Line(GameObject go, string shown)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		Console.WriteLine("  " + path + " " + go.transform.position + " " + shown);
	}
}
