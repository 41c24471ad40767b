/*
 * Drives the game's menu script through its public methods and simulated buttons, then checks
 * which menus are active, which scene ends up loaded and what PlayerPrefs hold. Each test either
 * seeds PlayerPrefs and opens the main menu through MainMenu, or loads a level through Level from
 * World. It then calls a menu method and usually steps 60 frames so the scene load has finished
 * before asserting on the active scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
	/// <summary>
	/// the main menu scene holds the script on "mainMenu" and levels hold it on "menu", so
	/// whichever exists is used.
	/// </summary>
	static menuFunction_script Menu => Script<menuFunction_script> (Find ("mainMenu") != null ? "mainMenu" : "menu");
	static bool Active (string name) => Find (name) != null;
	/// <summary>
	/// pausing is expected to drop this volume to 0.1, and resuming brings it back to 1.
	/// </summary>
	static float Music => Camera.main.GetComponent<AudioSource> ().volume;
	/// <summary>
	/// alpha of the health bar sprite, which is expected to be 1 while paused and 0 while playing.
	/// </summary>
	static float HealthBarAlpha => Find ("hb").GetComponent<SpriteRenderer> ().material.color.a;

	/// <summary>
	/// the prefs are written before the two frames are stepped, so the menu reads them when it
	/// starts up.
	/// </summary>
	static void MainMenu (params (string key, int value)[] prefs)
	{
		foreach (var (key, value) in prefs) PlayerPrefs.SetInt (key, value);
		Engine.Step (2);
	}

	/// <summary>
	/// each row gives currentLevel and level_index_1, then whether the first three buttons of
	/// startMenu show; the fourth is expected in every case. With currentLevel 0 only new game
	/// shows, with 1 continue shows too, and with 3 select level shows as well.
	/// </summary>
	[Theory]
	[InlineData (0, 0, true, false, false)]
	[InlineData (1, 2, true, true, false)]
	[InlineData (3, 0, true, true, true)]
	public void TheStartMenuLaysOutItsButtonsByTheSavedProgress (int currentLevel, int levelIndex, bool newGame, bool continueGame, bool selectLevel)
	{
		MainMenu (("currentLevel", currentLevel), ("level_index_1", levelIndex));
		var start = Find ("startMenu").transform;
		Assert.Equal (new[] { newGame, continueGame, selectLevel, true },
			new[] { start.GetChild (0).gameObject.activeSelf, start.GetChild (1).gameObject.activeSelf, start.GetChild (2).gameObject.activeSelf, start.GetChild (3).gameObject.activeSelf });
	}

	[Fact]
	public void ContinueLoadsTheSavedLevel ()
	{
		MainMenu (("currentLevel", 3), ("level_index_3", 1));
		Menu.continueGame ();
		Engine.Step (60);
		Assert.Equal ("Level_3", SceneManager.GetActiveScene ().name);
		// the saved light index of 1 is carried into the loaded level.
		Assert.Equal (1, Light.index);
		NoErrors ();
	}

	[Fact]
	public void SelectLevelKeepsLevelsNotCompletedLockedLoadsFromTheStartAndBackBOrEscapeLeave ()
	{
		MainMenu (("currentLevel", 3), ("Level_1_completed", 1), ("Level_2_completed", 1), ("level_index_2", 2));
		Menu.initSelectMenu ();
		var select = Find ("selectLevelMenu").transform;
		// children 1 to 4 of selectLevelMenu are taken as level buttons; with levels 1 and 2
		// completed, only the first two can be clicked.
		Assert.Equal (new[] { true, true, false, false }, new[] { 1, 2, 3, 4 }.Select (i => select.GetChild (i).GetComponent<Button> ().interactable));
		Press ("bButton");
		Assert.True (Active ("startMenu") && !Active ("selectLevelMenu"));
		Menu.initSelectMenu ();
		// Scenes.onClick gives the handler name wired to the back button, and SendMessage calls it
		// as a click would; the menu is reopened before each of the three ways out.
		Find ("mainMenu").SendMessage (Scenes.onClick ["selectLevelMenu/back"].method);
		Assert.True (Active ("startMenu") && !Active ("selectLevelMenu"));
		Menu.initSelectMenu ();
		Press ("Escape");
		Assert.True (Active ("startMenu") && !Active ("selectLevelMenu"));
		// loading from the start gives light index 0 even though level_index_2 was saved as 2.
		Menu.loadLevelFromStart (2);
		Engine.Step (60);
		Assert.Equal ("Level_2", SceneManager.GetActiveScene ().name);
		Assert.Equal (0, Light.index);
	}

	[Fact]
	public void ErasingProgressAsksForConfirmationOrStartsANewGameWhenThereIsNothingToErase ()
	{
		MainMenu (("currentLevel", 2));
		Menu.initEraseProgressionMenu ();
		Assert.True (Active ("eraseProgressionMenu") && !Active ("startMenu"));
		Menu.returnBackFromProgressionErase ();
		Assert.True (Active ("startMenu") && !Active ("eraseProgressionMenu"));
		// with every pref deleted there is nothing to erase, so the same call is expected to start
		// Level_1 instead of opening the confirmation menu.
		PlayerPrefs.DeleteAll ();
		Menu.initEraseProgressionMenu ();
		Engine.Step (60);
		Assert.Equal ("Level_1", SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void QuitAsksForConfirmationAndBackReturnsToTheLastMenuAndKeepsTheSavedLevel ()
	{
		MainMenu (("currentLevel", 3));
		Menu.initConfirmMenu ();
		Assert.True (Active ("confirmMenu") && !Active ("startMenu"));
		Menu.returnToLastMenu ();
		Assert.True (Active ("startMenu") && !Active ("confirmMenu"));
		Menu.initConfirmMenu ();
		Menu.quit ();
		// Engine.quit records the request, so the test can still read the saved level afterwards.
		Assert.True (Engine.quit);
		Assert.Equal (3, PlayerPrefs.GetInt ("currentLevel"));
	}

	[Fact]
	public void ReturnPausesTheGameAndEscapeResumesIt ()
	{
		Level (1);
		Press ("Return");
		Assert.True (Active ("pauseMenu"));
		// a paused game has timeScale 0, a fully opaque health bar and music at 0.1.
		Assert.Equal ((0f, 1f, 0.1f), (Time.timeScale, HealthBarAlpha, Music));
		// with timeScale 0, ten frames must not advance Time.time.
		var frozen = Time.time;
		Engine.Step (10);
		Assert.Equal (frozen, Time.time);
		Press ("Escape");
		Assert.False (Active ("pauseMenu"));
		Assert.Equal ((1f, 0f, 1f), (Time.timeScale, HealthBarAlpha, Music));
		NoErrors ();
	}

	[Fact]
	public void StartButtonPausesAndResumesAndSoDoesTheResumeButton ()
	{
		Level (1);
		Press ("startButton");
		Assert.Equal (0f, Time.timeScale);
		Press ("startButton");
		Assert.Equal (1f, Time.timeScale);
		// the third press pauses again, so the resume button is the one that unpauses.
		Press ("startButton");
		Menu.resume ();
		Engine.Step (1);
		Assert.False (Active ("pauseMenu"));
		Assert.Equal (1f, Time.timeScale);
	}

	[Fact]
	public void RestartResetsTheLevelsSavedStateAndReloadsIt ()
	{
		Level (4);
		// every saved position for level 4 is set to 5, so restart's reset to 0 can be seen; the
		// pushCube key is separated by a space rather than an underscore.
		foreach (var key in new[] { "_PosX", "_PosY", "_PosZ", "_player_PosX", "_player_PosZ" }) PlayerPrefs.SetFloat ("level_4" + key, 5);
		PlayerPrefs.SetInt ("level_index_4", 2);
		PlayerPrefs.SetInt ("player_health", 30);
		PlayerPrefs.SetFloat ("level_4 pushCube posX", 7);
		Menu.restart ();
		// the reset to index 0, health 100 and zero positions happens in restart itself, before
		// any frame is stepped.
		Assert.Equal ((0, 100, 0f, 0f, 0f), (PlayerPrefs.GetInt ("level_index_4"), PlayerPrefs.GetInt ("player_health"),
			PlayerPrefs.GetFloat ("level_4_PosX"), PlayerPrefs.GetFloat ("level_4_player_PosZ"), PlayerPrefs.GetFloat ("level_4 pushCube posX")));
		Engine.Step (60);
		Assert.Equal ("Level_4", SceneManager.GetActiveScene ().name);
		Assert.False (Light.followingTarget);
		NoErrors ();
	}

	[Fact]
	public void BackToMainMenuSavesTheProgressThenLoadsTheMainMenu ()
	{
		Level (4);
		// non-default values (following light, health 60, moved cube) give backToMainMenu
		// something to save.
		Light.followingTarget = true;
		Find ("hb").GetComponent<healthBar_script> ().health = 60;
		Find ("pushCube").transform.position = new Vector3 (12, 1.5f, -5);
		Menu.backToMainMenu ();
		Assert.Equal ((4, 60), (PlayerPrefs.GetInt ("currentLevel"), PlayerPrefs.GetInt ("player_health")));
		Assert.Equal (Player.transform.position.x, PlayerPrefs.GetFloat ("level_4_player_PosX"));
		Assert.Equal (Find ("lightBeam").transform.position.z, PlayerPrefs.GetFloat ("level_4_PosZ"));
		Assert.Equal (12, PlayerPrefs.GetFloat ("level_4 pushCube posX"));
		Engine.Step (60);
		// build index 0 is the main menu scene.
		Assert.Equal (0, SceneManager.GetActiveScene ().buildIndex);
		NoErrors ();
	}

	[Fact]
	public void QuitInALevelSavesTheLightIndexAndTheLevel ()
	{
		Level (2);
		// the stick walk followed by reaching the first path point advances the light to index 1,
		// which quit must save.
		Stick (0, 0, 110);
		WalkTo (Scenes.path [0]);
		Assert.Equal (1, Light.index);
		Menu.quit ();
		Assert.True (Engine.quit);
		Assert.Equal ((1, 2, 100), (PlayerPrefs.GetInt ("level_index_2"), PlayerPrefs.GetInt ("currentLevel"), PlayerPrefs.GetInt ("player_health")));
	}

	[Fact]
	public void TheEndLevelMenuGoesToTheNextLevelButLevelOneOfTheDemoThanksForPlaying ()
	{
		Level (1);
		// the next-level button sits at child 2 of menu, then first child, then first child again;
		// on level 1 with sceneData.demo set by World, it is disabled and thanks the player.
		var next = Find ("menu").transform.GetChild (2).GetChild (0).GetChild (0);
		Assert.False (next.GetComponent<Button> ().enabled);
		Assert.Equal ("Thanks for playing!", next.GetChild (0).GetComponent<Text> ().text);
		SceneManager.LoadScene (2);
		Engine.Step (2);
		Assert.True (Find ("menu").transform.GetChild (2).GetChild (0).GetChild (0).GetComponent<Button> ().enabled);
		PlayerPrefs.SetInt ("player_health", 40);
		// moving on resets health to 100 at once, then Level_3 loads.
		Menu.goToNextLevel ();
		Assert.Equal (100, PlayerPrefs.GetInt ("player_health"));
		Engine.Step (60);
		Assert.Equal ("Level_3", SceneManager.GetActiveScene ().name);
	}
}
