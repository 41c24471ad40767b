// The start: plays the engine's part. It loads scene 0 (the main menu), builds each scene the scripts load, and steps
// frames with the input read from the standard input, a line at a time:
//   N [Axis=value ...] [held buttons or keys ...]   held for N frames
//   click METHOD [ARG]                              a menu button's click: that public method of the active menuFunction_script
//   # a comment
// After each line it prints one status line, then the errors the stand-in logged since the last line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main ()
	{
		Scenes.Start ("playerprefs.txt");
		int logged = 0;
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			var words = line.Split ('#') [0].Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words [0] == "click")
				Click (words [1], words.Length > 2 ? int.Parse (words [2]) : (int?)null);
			else {
				foreach (var axis in new[] { "Horizontal", "Vertical" }) Engine.SetAxis (axis, 0);
				foreach (var w in words.Skip (1).Where (w => w.Contains ('='))) {
					var p = w.Split ('=');
					Engine.SetAxis (p [0], float.Parse (p [1], CultureInfo.InvariantCulture));
				}
				Engine.Hold (words.Skip (1).Where (w => !w.Contains ('=')).ToArray ());
				Engine.Step (int.Parse (words [0]));
			}
			Console.WriteLine (Status ());
			for (; logged < Engine.errors.Count; logged++) Console.WriteLine ("  error: " + Engine.errors [logged]);
		}
	}

	// the menu object of the active scene: mainMenu in the main menu, menu in a level
	static GameObject Menu () => new[] { "mainMenu", "menu" }.Select (GameObject.Find).FirstOrDefault (g => g != null);

	static void Click (string method, int? arg)
	{
		var script = Menu ()?.GetComponent<menuFunction_script> ();
		typeof (menuFunction_script).GetMethod (method).Invoke (script, arg.HasValue ? new object[] { arg.Value } : null);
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
