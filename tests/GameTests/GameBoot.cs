// Boots the game as the player stand-in does, for one test: a fresh engine, PlayerPrefs and cache in a temp folder,
// the OTA server stand-in, the "OTA" scene, then the game scene. PlayerPrefs may be set between new and Boot().
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class GameBoot : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Path.GetRandomFileName());
	public readonly List<string> Log = new List<string>();
	public OtaServer Server;

	public GameBoot(bool online = true, int binaryNumber = -1)
	{
		Engine.Reset();
		Directory.CreateDirectory(Folder);
		PlayerPrefs.FilePath = Path.Combine(Folder, "PlayerPrefs.txt");
		Caching.CachePath = Path.Combine(Folder, "Cache");
		Debug.LogMessage += OnLog;
		string url = "http://127.0.0.1:9";
		if (online)
		{
			Server = OtaServer.Start(null, binaryNumber < 0 ? Scenes.BinaryNumber : binaryNumber, new[] { 1, 1, 1, 1 });
			url = Server.Url;
		}
		Scenes.Register(url);
	}

	// Loads "OTA" and runs frames until the game scene has started (or, when it can't, for a few seconds).
	public GameBoot Boot()
	{
		SceneManager.LoadScene("OTA");
		return WaitForGameScene();
	}

	public GameBoot WaitForGameScene()
	{
		for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "Game"; i++)
		{
			Engine.Frame();
			Thread.Sleep(1);
		}
		Engine.Run(1f);
		return this;
	}

	// Makes first the pattern of every level's first endless kits and rest (when given) that of the later ones, as the
	// level designers' lists would; the action returned puts the lists back
	public static Action Patterns(GameObject first, GameObject rest = null)
	{
		List<Action> restore = new List<Action>();
		foreach (LevelManager.Environments e in Enum.GetValues(typeof(LevelManager.Environments)))
		{
			foreach (EndlessMode.EndlessKitData d in Levels.Provide("Level_" + e).GetComponent<EndlessMode>().endlessKitData)
			{
				List<GameObject> intro = d.onTrackPatternsIntro, easy = d.onTrackPatternsEasy, medium = d.onTrackPatternsMedium, hard = d.onTrackPatternsHard;
				restore.Add(() => { d.onTrackPatternsIntro = intro; d.onTrackPatternsEasy = easy; d.onTrackPatternsMedium = medium; d.onTrackPatternsHard = hard; });
				d.onTrackPatternsIntro = new List<GameObject> { first };
				if (rest != null)
					d.onTrackPatternsEasy = d.onTrackPatternsMedium = d.onTrackPatternsHard = new List<GameObject> { rest };
			}
		}
		return () => restore.ForEach(undo => undo());
	}

	public bool Logged(string text)
	{
		return Log.Exists(line => line.Contains(text));
	}

	void OnLog(string message, LogType type)
	{
		lock (Log)
			Log.Add(type == LogType.Log ? message : type + ": " + message);
	}

	public void Dispose()
	{
		Debug.LogMessage -= OnLog;
		Engine.Reset();
		if (Server != null)
			Server.Stop();
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}

// Makes first the pattern of the first endless kit of every level and rest (or an empty one) that of every later kit,
// as the level designers' lists would, until disposed
sealed class Track : IDisposable
{
	readonly Action restore;

	public Track(string name, Action<GameObject> first, Action<GameObject> rest = null)
	{
		restore = GameBoot.Patterns(Levels.Pattern("Test_" + name + "_First", first),
			Levels.Pattern("Test_" + name + "_Rest", rest ?? (p => { })));
	}

	public void Dispose()
	{
		restore();
	}
}
