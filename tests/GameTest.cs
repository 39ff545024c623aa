using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from Host's reset with a fresh data folder and the start's scene builders, and
/// fails on any exception a script threw.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Scenes.Register();
	}

	public void Dispose()
	{
		List<Exception> errors = Host.Errors.ToList();
		Host.Reset();
		Directory.Delete(dataDir, true);
		Assert.Empty(errors);
	}

	protected void Save(string file, string text)
	{
		Directory.CreateDirectory(dataDir);
		File.WriteAllText(Path.Combine(dataDir, file), text);
	}

	/// <summary>Plays the intro into the Lobby, with the policy agreed unless asked otherwise.</summary>
	protected void ToLobby(bool agreed = true)
	{
		if (agreed)
			PlayerPrefs.SetInt("GOSPOLICY", 1);
		Host.LoadScene("Intro");
		Host.Run(3f);
		Assert.Equal("Lobby", Host.SceneName);
	}

	/// <summary>Opens a stage from the Lobby as its slot does, and lets it lay itself out.</summary>
	protected StageManager ToGame(int stage)
	{
		if (Host.SceneName != "Lobby")
			ToLobby();
		Find("SharedData").GetComponent<SharedData>().setStageNum(stage);
		Host.LoadScene("Game");
		Host.Frame();
		return Find("StageManager").GetComponent<StageManager>();
	}

	protected static GameObject Find(string name)
	{
		return GameObject.Find(name);
	}

	protected static void Click(string name)
	{
		Assert.True(Host.Click(name), "no active button " + name);
		Host.Frame();
	}

	protected static void Tap(float x, float y)
	{
		Host.MouseDown(x, y);
		Host.Frame();
		Host.MouseUp(x, y);
		Host.Frame();
	}

	/// <summary>Drags the bottom slider to x and lets go there: a shot at (-x / 1.8) * 90 degrees.</summary>
	protected static void Shoot(float x)
	{
		Host.MouseDown(0f, -6.5f);
		Host.Frame();
		Host.MouseMove(x, -6.5f);
		Host.Frame();
		Host.MouseUp(x, -6.5f);
		Host.Frame();
	}

	protected static List<GameObject> Named(string name)
	{
		return Host.SceneObjects.Where(go => go.name == name && go.activeInHierarchy).ToList();
	}

	/// <summary>The life shown on each block, by its cell.</summary>
	protected static Dictionary<(int, int), string> Lives()
	{
		return Host.SceneObjects.Where(go => go.GetComponent<BlockBase>() != null)
			.ToDictionary(go => (Mathf.RoundToInt(go.transform.position.x), Mathf.RoundToInt(go.transform.position.y)),
				go => go.transform.GetChild(0).GetComponent<TextMesh>().text);
	}
}
