using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene as the start program does, with a prefs file of its own and a seeded random,
/// runs its first frame, and ends the scene afterwards.
/// </summary>
public class Play : IDisposable
{
	protected Scene scene;
	protected string prefs = Path.Combine(Path.GetTempPath(), "snake-test-" + Guid.NewGuid() + ".json");

	public Play()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		UnityEngine.Random.InitState(7);
		Start();
	}

	//A new start of the program, finding the prefs the last one saved
	protected void Start()
	{
		scene = Scene.Build();
		Engine.Frame();
	}

	public void Dispose()
	{
		Engine.EndScene();
		File.Delete(prefs);
	}

	protected void Do(params string[] commands)
	{
		foreach (string command in commands) Assert.True(Program.Do(scene, command));
	}

	protected string Screen { get { return Program.Screen(scene); } }

	protected Transform Head { get { return scene.selector.currSnake.transform.GetChild(0); } }

	protected TapController Tap { get { return Head.GetComponent<TapController>(); } }

	protected SnakeSkins[] Skins { get { return scene.selector.snakeSkins; } }

	protected int Tails { get { return scene.selector.currSnake.transform.childCount - 1; } }

	protected string Log(params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { Do(commands); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	//Flies toward the next apple until done() or the run ends: presses while the height the snake
	//would stop at is below the apple, one frame at a time
	protected void Fly(Func<bool> done, int frames = 75 * 120)
	{
		for (int i = 0; i < frames && !done() && !scene.game.GameOver; i++)
		{
			Engine.mouse = Head.position.y + Tap.speed * Math.Abs(Tap.speed) / (2 * Tap.acceleration) < NextApple();
			Engine.Frame();
		}
		Engine.mouse = false;
		Assert.True(done());
	}

	//Above the apple of the nearest bush not yet passed, or the middle when none is ahead
	float NextApple()
	{
		float best = float.MaxValue, y = 0;
		foreach (GameObject apple in GameObject.FindGameObjectsWithTag("ScoreZone"))
		{
			float ahead = (apple.transform.position.x - Head.position.x) * (Tap.playerMovingForward ? 1 : -1);
			if (ahead > -0.8f && ahead < best)
			{
				best = ahead;
				y = apple.transform.position.y + 0.1f;
			}
		}
		return y;
	}

	protected List<float> Bushes()
	{
		List<float> x = new List<float>();
		foreach (GameObject bush in GameObject.FindGameObjectsWithTag("DeadZone"))
			if (bush.name == "Bush") x.Add(bush.transform.position.x);
		x.Sort();
		return x;
	}
}
