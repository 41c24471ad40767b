/*
 * Checks start-up and menu behaviour: a component that switches its children on, a new game that
 * clears saved progress and reaches Level_1 after the fade, and a finished level that unlocks its
 * button in the select menu. Each test advances the engine with Engine.Step and reads results from
 * PlayerPrefs, the active scene and components.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class BuildTests : World
{
	[Fact]
	public void ActiveOnAwakeSwitchesItsChildrenOnAtStart ()
	{
		Engine.Step (1);
		var parent = Scenes.Make ("parent");
		var a = Scenes.Make ("a", parent.transform);
		var b = Scenes.Make ("b", parent.transform);
		// Both children start inactive, so after the next step only the added activeOnAwake_script
		// can have made activeSelf true.
		a.SetActive (false);
		b.SetActive (false);
		parent.AddComponent<activeOnAwake_script> ();
		Engine.Step (1);
		Assert.True (a.activeSelf && b.activeSelf);
	}

	[Fact]
	public void NewGameErasesProgressAndLoadsLevelOneThroughTheFade ()
	{
		Engine.Step (2);
		// The saved values are set non-zero first so that the check after newGame shows they were
		// erased; only level_index_1 is read back.
		PlayerPrefs.SetInt ("level_index_1", 2);
		PlayerPrefs.SetInt ("currentLevel", 3);
		Script<menuFunction_script> ("mainMenu").newGame ();
		Assert.Equal (0, PlayerPrefs.GetInt ("level_index_1"));
		// Sixty steps leave time for the fade before the scene switch is checked.
		Engine.Step (60);
		Assert.Equal ("Level_1", SceneManager.GetActiveScene ().name);
		Assert.NotNull (Player);
		NoErrors ();
	}

	[Fact]
	public void AFinishedLevelUnlocksItsSelectLevelButton ()
	{
		Level (1);
		Stick (1, 0, 150); // cross the screen: the beam lights
		foreach (var point in Scenes.path)
			WalkTo (point, () => sceneData.endOfLevelReached);
		Assert.Equal (1, PlayerPrefs.GetInt ("Level_1_completed"));
		SceneManager.LoadScene (0);
		Engine.Step (2);
		Script<menuFunction_script> ("mainMenu").initSelectMenu ();
		var select = Find ("selectLevelMenu").transform;
		// Child 1 of selectLevelMenu becomes interactable once Level_1 is completed, and child 2
		// stays locked.
		Assert.True (select.GetChild (1).GetComponent<Button> ().interactable);
		Assert.False (select.GetChild (2).GetComponent<Button> ().interactable);
	}
}
