// Does Unity's part for the game: builds the scene in code (Scene.cs), runs its frames at 60 a
// second of game time, passes typed commands as button presses and touches, and prints the screen
// as text after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class Host
{
	readonly List<(GameObject button, string command, Action press)> buttons = new List<(GameObject, string, Action)> ();

	public static void Main (string[] args)
	{
		if (args.Length > 0)
			Application.persistentDataPath = args [0];
		var host = new Host ();
		Console.Write (host.Start ());
		string line;
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit")
			Console.Write (host.Command (line));
	}

	// Wakes the scene, runs its first frame and shows the title screen.
	public string Start ()
	{
		root.SetActive (true);
		Engine.Step ();
		game.OnTitle ();
		return Show ();
	}

	// A button acts only while it shows; drag and wait run frames.
	public string Command (string line)
	{
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return Show ();
		if (words [0] == "wait") {
			for (int i = (int)Math.Round (float.Parse (words [1]) * 60f); i > 0; i--)
				Engine.Step ();
		} else if (words [0] == "drag") {
			var p = words.Skip (1).Select (float.Parse).ToArray ();
			for (int i = 0; i + 1 < p.Length; i += 2) {
				Input.mousePosition = new Vector3 (p [i], p [i + 1]);
				Input.touching = true;
				Engine.Step ();
			}
			Input.touching = false;
			Engine.Step ();
		} else {
			buttons.Find (b => b.command == words [0] && b.button.activeInHierarchy).press?.Invoke ();
		}
		return Show ();
	}

	// Each shown label and UI sprite, then each shown sprite's object name, tag and screen position.
	string Show ()
	{
		var s = new StringBuilder ();
		foreach (var l in UnityEngine.Object.FindObjectsOfType<UILabel> ())
			s.AppendLine ("label " + l.name + ": " + l.text?.Replace ("\n", "\\n") + (l.alpha < 1f ? " (alpha " + l.alpha.ToString ("0.##") + ")" : ""));
		foreach (var u in UnityEngine.Object.FindObjectsOfType<UISprite> ())
			s.AppendLine ("sprite " + u.name + ": " + u.spriteName + " " + u.fillAmount.ToString ("0.##"));
		foreach (var r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer> ())
			if (r.enabled && r.sprite != null) {
				var p = Camera.main.WorldToScreenPoint (r.transform.position);
				s.AppendLine (r.name + " " + r.tag + " (" + p.x.ToString ("0") + ", " + p.y.ToString ("0") + ")");
			}
		return s.AppendLine ().ToString ();
	}
}
