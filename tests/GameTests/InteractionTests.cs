// J18-J22 and the in-run part of J23: cover, QTE, gesture-prompt door, bullet-time jump, cutscenes and camera offsets,
// tutorial popups, each played through the Play button with the player's swipes and taps.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class InteractionTests
{
	readonly ITestOutputHelper output;

	public InteractionTests(ITestOutputHelper output)
	{
		this.output = output;
	}

	[Fact]
	public void Explore()
	{
		string file = "/tmp/inter/cmds.txt";
		if (!System.IO.File.Exists(file))
			return;
		string[] lines = System.IO.File.ReadAllLines(file);
		GameObject pattern = Levels.Provide(lines[0]) ?? FindPattern(lines[0]);
		using (GameBoot game = new GameBoot())
		using (new FirstPattern(pattern))
		{
			PlayerPrefs.SetInt("FTUETutorialFinished", 1);
			game.Boot();
			int logged = 0;
			for (int i = 1; i < lines.Length; i++)
			{
				output.WriteLine("> " + lines[i]);
				if (lines[i] == "state")
					output.WriteLine(State());
				else if (lines[i] == "screen")
					output.WriteLine(Commands.Screen());
				else
					Commands.Run(lines[i]);
				lock (game.Log)
				{
					for (; logged < game.Log.Count; logged++)
						if (!game.Log[logged].StartsWith("WWW") && !game.Log[logged].StartsWith("Upsight"))
							output.WriteLine(game.Log[logged]);
				}
			}
			output.WriteLine("stats: KillsInCover " + GameStats.GetThisRun(GameStats.Ints.KillsInCover) + " Kills " + GameStats.GetThisRun(GameStats.Ints.Kills) + " KillsHeavy " + GameStats.GetThisRun(GameStats.Ints.KillsHeavy) + " DoorBashes " + GameStats.GetThisRun(GameStats.Ints.DoorBashes) + " BTJ " + GameStats.GetThisRun(GameStats.Ints.BulletTimeJumps) + " DamageTaken " + GameStats.GetThisRun(GameStats.Ints.DamageTaken));
		}
	}

	static GameObject FindPattern(string name)
	{
		foreach (Func<List<GameObject>> list in new Func<List<GameObject>>[] { Levels.IntroPatterns, Levels.EasyPatterns, Levels.MediumPatterns, Levels.HardPatterns })
			foreach (GameObject p in list())
				if (p.name == name)
					return p;
		throw new ArgumentException(name);
	}

	static string State()
	{
		return "MainState " + Build.Get(Player.Instance, "MainState") + ", pos " + Player.Instance.transform.position + ", health " + Player.Instance.CurrentHealth + ", t " + Time.time;
	}

	// Makes pattern the first on-track pattern every endless level spawns (its intro pattern), until disposed
	sealed class FirstPattern : IDisposable
	{
		readonly List<KeyValuePair<EndlessMode.EndlessKitData, List<GameObject>>> saved = new List<KeyValuePair<EndlessMode.EndlessKitData, List<GameObject>>>();

		public FirstPattern(GameObject pattern)
		{
			foreach (LevelManager.Environments e in Enum.GetValues(typeof(LevelManager.Environments)))
			{
				GameObject level = Levels.Provide("Level_" + e);
				EndlessMode endless = level != null ? level.GetComponent<EndlessMode>() : null;
				if (endless == null)
					continue;
				foreach (EndlessMode.EndlessKitData data in endless.endlessKitData)
				{
					saved.Add(new KeyValuePair<EndlessMode.EndlessKitData, List<GameObject>>(data, data.onTrackPatternsIntro));
					data.onTrackPatternsIntro = new List<GameObject> { pattern };
				}
			}
		}

		public void Dispose()
		{
			foreach (KeyValuePair<EndlessMode.EndlessKitData, List<GameObject>> s in saved)
				s.Key.onTrackPatternsIntro = s.Value;
		}
	}
}
