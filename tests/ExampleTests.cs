using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTests : World
{
	[Fact]
	public void TheShippedPlayEndsLevelOneWithTheEndLevelMenuOpenAndNoError ()
	{
		var output = new StringWriter ();
		var stdout = Console.Out;
		Console.SetIn (new StringReader (File.ReadAllText ("../../../../examples/Game/play.txt")));
		Console.SetOut (output);
		try { Program.Main (); } finally { Console.SetOut (stdout); }
		Assert.DoesNotContain ("error", output.ToString ());
		Assert.EndsWith ("menus [endLevelMenu] camera lightBeam timeScale 1", output.ToString ().Trim ());
		Assert.Equal (1, PlayerPrefs.GetInt ("Level_1_completed"));
	}
}
