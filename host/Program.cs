using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scene, then runs frames for the commands typed on standard
/// input, one a line, and prints the screen as text after each.
/// </summary>
public static class Program
{
	public static void Main()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scene scene = Scene.Build();
		Engine.Frame();
		Console.WriteLine(Screen(scene));

		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			if (line.Trim().Length == 0) continue;
			if (!Do(scene, line)) Console.WriteLine("Commands: play, left, right, ok, close, restore, tap, hold N, wait N, quit");
			Console.WriteLine(Screen(scene));
		}
	}

	/// <summary>
	/// Runs one command. A button command acts only while its button is on screen, then runs one
	/// frame; tap, hold and wait run frames with the mouse button pressed or released.
	/// </summary>
	public static bool Do(Scene scene, string command)
	{
		string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int frames = 1;
		if (words.Length > 1 && !int.TryParse(words[1], out frames)) return false;
		switch (words[0])
		{
			case "play": return Press(scene.playButton, scene.game.StartGame);
			case "left": return Press(scene.leftButton, () => scene.selector.gameObject.SendMessage("moveLeft"));
			case "right": return Press(scene.rightButton, () => scene.selector.gameObject.SendMessage("moveRight"));
			case "ok": return Press(scene.okButton, scene.game.ConfirmGameOver);
			case "close": return Press(scene.closeButton, scene.popUpHandler.closePopUp);
			case "restore": return Press(scene.restoreButton, scene.iap.RestorePurchases);
			case "tap": return Run(1, true);
			case "hold": return Run(frames, true);
			case "wait": return Run(frames, false);
		}
		return false;
	}

	static bool Press(Button button, Action click)
	{
		if (button.gameObject.activeInHierarchy) click();
		return Run(1, false);
	}

	static bool Run(int frames, bool pressed)
	{
		Engine.mouse = pressed;
		for (int i = 0; i < frames; i++) Engine.Frame();
		Engine.mouse = false;
		return true;
	}

	/// <summary>
	/// The visible Texts as "name: text", then the head, then each tagged object in the camera's view.
	/// </summary>
	public static string Screen(Scene scene)
	{
		List<string> lines = new List<string>();
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
			if (text.color.a > 0) lines.Add(text.gameObject.name + ": " + text.text);

		Transform head = scene.selector.currSnake.transform.GetChild(0);
		lines.Add(string.Format("head: ({0:0.00}, {1:0.00}) facing {2}", head.position.x, head.position.y, head.localScale.x < 0 ? "left" : "right"));

		Camera view = Camera.main;
		float halfWidth = view.orthographicSize * view.aspect, middle = view.transform.position.x;
		foreach (string tag in new[] { "ScoreZone", "DeadZone", "FlipZone", "TailZone" })
			foreach (GameObject o in GameObject.FindGameObjectsWithTag(tag))
			{
				Vector3 p = o.transform.position;
				if (Math.Abs(p.x - middle) <= halfWidth && Math.Abs(p.y) <= view.orthographicSize)
					lines.Add(string.Format("{0} ({1:0.00}, {2:0.00})", tag, p.x, p.y));
			}
		return string.Join("\n", lines);
	}
}
