/*
 * Runs Program.Main with the shipped play script plus appended commands fed through standard
 * input, and captures standard output, restoring the original writer even if Main throws. The
 * end-level line is fifth from the end, followed by the refused nextLevel click, the unknown
 * button, and finally the main menu line.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTests : World
{
	[Fact]
	public void TheShippedPlayEndsLevelOneThenTheDemosNextLevelButtonRefusesAClickAndBackToMainMenuTakesIt ()
	{
		var output = new StringWriter ();
		var stdout = Console.Out;
		Console.SetIn (new StringReader (File.ReadAllText ("../../../../examples/Game/play.txt")
			+ "\nclick nextLevel\nclick nosuch\nclick backToMainMenu\n80\n"));
		Console.SetOut (output);
		try { Program.Main (); } finally { Console.SetOut (stdout); }
		var lines = output.ToString ().Trim ().Split ('\n');
		Assert.DoesNotContain ("error", output.ToString ());
		Assert.EndsWith ("menus [endLevelMenu] camera lightBeam timeScale 1", lines [^5]);
		Assert.Equal (1, PlayerPrefs.GetInt ("Level_1_completed"));
		Assert.StartsWith ("click nextLevel: the button can't be pressed", lines [^4]);
		Assert.StartsWith ("click nosuch: no such button", lines [^3]);
		Assert.EndsWith ("MainMenu menus [startMenu] timeScale 1", lines [^1]);
	}
}
