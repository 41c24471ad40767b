// The start: plays the engine's part. It loads scene 0 (the main menu), builds each scene the scripts load, and steps
// frames with the input read from the standard input, a line at a time:
//   N [Axis=value ...] [held buttons or keys ...]   held for N frames
//   click BUTTON                                    a click on that button of the menus on screen, by its object's name
//   # a comment
// After each line it prints one status line (or, for a click that can't go through, one line saying why), then the errors
// the stand-in logged since the last line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static void Main ()
	{
		Scenes.Start ("playerprefs.txt");
		int logged = 0;
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			// Anything after '#' is a comment, and a line that is empty or only a comment is
			// skipped without a status line.
			var words = line.Split ('#') [0].Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string refused = null;
			if (words [0] == "click")
				refused = Click (words.Length > 1 ? words [1] : "");
			else {
				// Both axes go back to 0 on every step line, so an axis not named on the line does
				// not keep its last value.
				foreach (var axis in new[] { "Horizontal", "Vertical" }) Engine.SetAxis (axis, 0);
				foreach (var w in words.Skip (1).Where (w => w.Contains ('='))) {
					var p = w.Split ('=');
					Engine.SetAxis (p [0], float.Parse (p [1], CultureInfo.InvariantCulture));
				}
				Engine.Hold (words.Skip (1).Where (w => !w.Contains ('=')).ToArray ());
				// The first word must be the frame count; a line starting with any other word
				// throws here.
				Engine.Step (int.Parse (words [0]));
			}
			Console.WriteLine (refused ?? Status ());
			// logged counts the errors already printed, so each line shows only the new ones.
			for (; logged < Engine.errors.Count; logged++) Console.WriteLine ("  error: " + Engine.errors [logged]);
		}
	}

	// the menu object of the active scene: mainMenu in the main menu, menu in a level
	static GameObject Menu () => new[] { "mainMenu", "menu" }.Select (GameObject.Find).FirstOrDefault (g => g != null);

	/// <summary>
	/// Depth first: each child comes before its own descendants.
	/// </summary>
	static IEnumerable<Transform> Below (Transform t) =>
		Enumerable.Range (0, t.childCount).Select (t.GetChild).SelectMany (c => Below (c).Prepend (c));

	// as the EventSystem does, a click presses a button only when its object is active in the hierarchy and the Button is
	// enabled and interactable; it calls what the scene's onClick would (Scenes.onClick). Null when pressed, else why not.
	static string Click (string name)
	{
		var menu = Menu ();
		var buttons = menu == null ? new Button[0] : Below (menu.transform).Where (t => t.name == name)
			.Select (t => t.GetComponent<Button> ()).Where (b => b != null).ToArray ();
		if (buttons.Length == 0) return "click " + name + ": no such button in the menus";
		// Several menus share button names (yes, no, quit, restart, backToMainMenu), so the first
		// pressable one wins, and its parent's name then picks the handler.
		var button = buttons.FirstOrDefault (b => b.gameObject.activeInHierarchy && b.enabled && b.interactable);
		if (button == null) return "click " + name + ": the button can't be pressed (hidden, disabled or not interactable)";
		if (!Scenes.onClick.TryGetValue (button.transform.parent.name + "/" + name, out var handler))
			return "click " + name + ": the button has no handler";
		menu.SendMessage (handler.method, handler.arg);
		return null;
	}

	public static string Status ()
	{
		var s = "frame " + Time.frameCount + " " + SceneManager.GetActiveScene ().name;
		var player = GameObject.Find ("Player");
		if (player != null)
			s += " player " + player.transform.position + " " + player.transform.GetChild (0).GetComponent<Animator> ().currentState;
		var light = GameObject.Find ("lightBeam");
		if (light != null) s += " light " + light.GetComponent<moveLight_script> ().index;
		var hb = GameObject.Find ("hb");
		if (hb != null) s += " health " + hb.GetComponent<healthBar_script> ().health;
		var menu = Menu ();
		if (menu != null)
			s += " menus [" + string.Join (",", Enumerable.Range (0, menu.transform.childCount).Select (menu.transform.GetChild)
				.Where (t => t.gameObject.activeSelf).Select (t => t.name)) + "]";
		var cam = Camera.main?.GetComponent<cameraFollow_script> ();
		if (cam != null) s += " camera " + (cam.target != null ? cam.target.name : "none");
		return s + " timeScale " + Time.timeScale;
	}
}
