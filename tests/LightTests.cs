/*
 * Tests the light beam that leads the player along the level's path, its saved start, the end of a
 * level, a stand-alone moveLightCube_script, and the camera's quake, zoom and volume messages.
 * Beam is the MeshRenderer on child 4 of lightBeam. LightCube builds its light, particles, impact,
 * endLight and beam children in that order, and the tests read them by index. BeamAlpha reads the
 * beam's _TintColor alpha.
 */
using UnityEngine;
using Xunit;

public class LightTests : World
{
	static MeshRenderer Beam => Find ("lightBeam").transform.GetChild (4).GetComponent<MeshRenderer> ();

	[Fact]
	public void TheBeamAppearsTwoSecondsIntoALevelAndMovesOnWhenThePlayerReachesEachPoint ()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene (2);
		// The beam is off at 95 steps and on by 105. At 0.02 s a step that places its appearance
		// near two seconds.
		Engine.Step (95);
		Assert.False (Beam.enabled);
		Engine.Step (10);
		Assert.True (Beam.enabled);
		Assert.Equal (0, Light.index);
		WalkTo (Scenes.path [0], () => Light.index == 1);
		Assert.Equal (1, Light.index);
		var beam = Find ("lightBeam").transform.position;
		Assert.Equal (Scenes.path [1].x, beam.x, 2);
		Assert.Equal (Scenes.path [1].z, beam.z, 2);
		// The beam hangs 19.28 above the path point it stands on.
		Assert.Equal (Scenes.path [1].y + 19.28f, beam.y, 2);
		NoErrors ();
	}

	[Fact]
	public void OnLevelOneTheBeamWaitsForTheFirstCrossing ()
	{
		Level (1);
		// On Level 1 the beam is still hidden after 150 steps, because it waits for the first
		// crossing.
		Engine.Step (150);
		Assert.False (Beam.enabled);
	}

	[Fact]
	public void TheBeamStartsFromASavedIndexWithThePlayerAtThePointBefore ()
	{
		PlayerPrefs.SetInt ("level_index_2", 2);
		// A saved level_index_2 of 2 starts the beam at point 2, the player at point 1 and the
		// camera over point 2. With cheats on, centerButton still leaves the index at 2.
		Level (2);
		Assert.Equal (2, Light.index);
		var beam = Find ("lightBeam").transform.position;
		Assert.Equal (Scenes.path [2].x, beam.x, 2);
		Assert.Equal (Scenes.path [1].x, Player.transform.position.x, 2);
		Assert.Equal (Scenes.path [1].z, Player.transform.position.z, 1);
		Assert.Equal (Scenes.path [2].x, Camera.main.transform.position.x, 0);
		sceneData.cheatActivated = true;
		Press ("centerButton");
		Assert.Equal (2, Light.index);
		NoErrors ();
	}

	[Fact]
	public void TheBeamStartsFromASavedPositionWhileFollowingATargetAndThePlayerHasTheSword ()
	{
		PlayerPrefs.SetFloat ("level_3_PosX", 7);
		PlayerPrefs.SetFloat ("level_3_PosY", 19.28f);
		PlayerPrefs.SetFloat ("level_3_PosZ", 12);
		PlayerPrefs.SetFloat ("level_3_player_PosX", 4);
		PlayerPrefs.SetFloat ("level_3_player_PosZ", 6);
		// Saved level_3 beam and player positions put the light in following mode at (7,12) and
		// the player at (4,6), and give the sword at once.
		Level (3);
		Assert.True (Light.followingTarget);
		var beam = Find ("lightBeam").transform.position;
		Assert.Equal ((7f, 12f), (beam.x, beam.z));
		Assert.Equal (4, Player.transform.position.x, 1);
		Assert.Equal (6, Player.transform.position.z, 1);
		Assert.True (Player.GetComponent<player_move_script> ().hasSword);
		Assert.Null (Find ("swordObtainable"));
		NoErrors ();
	}

	[Fact]
	public void AtTheLastPointThePlayerRisesTheScreenTurnsWhiteTheEndSoundPlaysAndTheEndLevelMenuOpens ()
	{
		PlayerPrefs.SetInt ("level_index_2", 2);
		Level (2);
		Engine.Step (110);
		// From index 2 the player walks to the last point. The end animation and music, a rise
		// above y 35, a white overlay at alpha 1, the end menu and Level_2_completed all follow
		// within 400 steps.
		WalkTo (Scenes.path [2], () => sceneData.endOfLevelReached);
		Engine.Step (2);
		Assert.Equal ("player_end", PlayerAnim.currentState);
		var music = Camera.main.GetComponent<AudioSource> ();
		Assert.True (music.isPlaying);
		Assert.Equal (Camera.main.GetComponent<cameraFollow_script> ().endLevelSound, music.clip);
		Engine.Step (400);
		Assert.True (Player.transform.position.y > 35);
		Assert.Equal (1, Camera.main.transform.GetChild (2).GetComponent<SpriteRenderer> ().color.a, 2);
		Assert.True (Find ("menu").transform.GetChild (2).gameObject.activeSelf);
		Assert.Equal (1, PlayerPrefs.GetInt ("Level_2_completed"));
		NoErrors ();
	}

	static GameObject LightCube (Transform target)
	{
		var cube = Scenes.Make ("lightBeamCube", null, new Vector3 (0, 19.28f, 0));
		cube.AddComponent<AudioSource> ();
		Scenes.Make ("light", cube.transform).AddComponent<UnityEngine.Light> ();
		Scenes.Make ("particles", cube.transform);
		Scenes.Make ("impact", cube.transform).AddComponent<MeshRenderer> ();
		// player_impact_script goes on the impact child, index 2.
		cube.transform.GetChild (2).gameObject.AddComponent<player_impact_script> ();
		Scenes.Make ("endLight", cube.transform).AddComponent<UnityEngine.Light> ().intensity = 0;
		Scenes.Make ("beam", cube.transform).AddComponent<MeshRenderer> ().sharedMaterial = Scenes.Blank (0);
		var script = cube.AddComponent<moveLightCube_script> ();
		script.currentTarget = target;
		script.lightReached = new[] { new AudioClip () };
		return cube;
	}

	static float BeamAlpha (GameObject cube) => cube.transform.GetChild (4).GetComponent<Renderer> ().material.GetColor ("_TintColor").a;

	[Fact]
	public void TheLightCubeStandsOverItsTargetFadesItsBeamInAndGoesBackToItsLastTarget ()
	{
		Level (1);
		var a = Scenes.Make ("a", null, new Vector3 (5, 0, 5)).transform;
		var b = Scenes.Make ("b", null, new Vector3 (-5, 0, 8)).transform;
		var cube = LightCube (a);
		// After 50 steps the cube stands over a at (5,5) with beam alpha near 0.5. goToTransform
		// to b moves it there within 2 steps, drops the beam alpha below 0.1 and puts the camera
		// on the cube; downIndex then sends it back to a.
		Engine.Step (50);
		Assert.Equal ((5f, 5f), (cube.transform.position.x, cube.transform.position.z));
		Assert.Equal (0.5f, BeamAlpha (cube), 1);
		cube.SendMessage ("goToTransform", b);
		Engine.Step (2);
		Assert.Equal ((-5f, 8f), (cube.transform.position.x, cube.transform.position.z));
		Assert.True (BeamAlpha (cube) < 0.1f);
		Assert.Equal (cube.transform, Camera.main.GetComponent<cameraFollow_script> ().target);
		cube.SendMessage ("downIndex");
		Engine.Step (2);
		Assert.Equal ((5f, 5f), (cube.transform.position.x, cube.transform.position.z));
		NoErrors ();
	}

	[Fact]
	public void TheLightCubeGoesOutWhenThePlayerDies ()
	{
		Level (1);
		var cube = LightCube (Scenes.Make ("a", null, new Vector3 (5, 0, 5)).transform);
		Engine.Step (50);
		var light = cube.transform.GetChild (0).GetComponent<UnityEngine.Light> ();
		Assert.True (light.intensity > 0.95f);
		// Zero health takes the cube's light from above 0.95 to 0 over 1500 steps, after which the
		// beam alpha no longer changes.
		Find ("hb").GetComponent<healthBar_script> ().health = 0;
		Engine.Step (1500);
		Assert.Equal (0, light.intensity);
		var alpha = BeamAlpha (cube);
		Engine.Step (10);
		Assert.Equal (alpha, BeamAlpha (cube));
	}

	[Fact]
	public void TheCameraShakesOnSetQuakePunchesItsZoomOnSetIntensityAndSetsTheMusicVolume ()
	{
		Level (1);
		var cam = Camera.main;
		var rest = cam.transform.position;
		// setQuake moves the camera off its rest position, and it is back there within 60 steps.
		// setIntensity 1 cuts the orthographic size by 1 at once, and the size returns to
		// Scenes.cameraSize over 60 steps. turnSound sets the music volume directly.
		cam.SendMessage ("setQuake", 1f);
		Engine.Step (1);
		Assert.NotEqual (rest, cam.transform.position);
		Engine.Step (60);
		Assert.Equal (rest, cam.transform.position);
		cam.SendMessage ("setIntensity", 1f);
		Assert.Equal (Scenes.cameraSize - 1, cam.orthographicSize, 2);
		Engine.Step (10);
		Assert.InRange (cam.orthographicSize, Scenes.cameraSize - 0.9f, Scenes.cameraSize - 0.1f);
		Engine.Step (50);
		Assert.Equal (Scenes.cameraSize, cam.orthographicSize, 2);
		cam.SendMessage ("turnSound", 0.3f);
		Assert.Equal (0.3f, cam.GetComponent<AudioSource> ().volume);
		NoErrors ();
	}
}
