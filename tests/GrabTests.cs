/*
 * Tests grabbing and pushing the pushCube with the Y button, the fake copy placed whole screens
 * away, falling off a floor, restoring saved cube positions, and the zoom cube. GrabFrom walks to
 * a spot, turns with the stick, waits 20 steps and then holds yButton. The hold stays on until a
 * test calls Engine.Hold () with no button. Width and Height are the screen size in world units.
 */
using UnityEngine;
using Xunit;

public class GrabTests : World
{
	static GameObject Cube => Find ("pushCube");
	/// <summary>
	/// Height is twice Scenes.cameraSize and Width scales it by 1920/1200 = 1.6, so the fake copy's
	/// offsets below are whole screens.
	/// </summary>
	const float Width = 2 * Scenes.cameraSize * 1920 / 1200f, Height = 2 * Scenes.cameraSize;

	static void GrabFrom (Vector3 place, float x, float y)
	{
		WalkTo (place);
		Stick (x, y, 2);
		Engine.Step (20);
		Engine.Hold ("yButton");
		Engine.Step (2);
	}

	[Fact]
	public void YGrabsThePushCubeTheStickPushesItAlongOneAxisWithAFakeCopyAndLettingGoDropsIt ()
	{
		Level (1);
		GrabFrom (new Vector3 (11.5f, 0, -5), 1, 0);
		Assert.True (PlayerAnim.GetBool ("isGrabbing"));
		Assert.Equal (Player.transform, Cube.transform.parent);
		var fake = Find ("fakeGrab (pushCube)");
		// Grabbed from the -x side, the fake copy sits one Width to the cube's -x.
		Assert.Equal (Cube.transform.position.x - Width, fake.transform.position.x, 2);
		Stick (1, 0.5f, 40);
		// Even with a diagonal stick the cube keeps z -5 and moves only along x, past 17.
		Assert.Equal (-5, Cube.transform.position.z, 2);
		Assert.True (Cube.transform.position.x > 17);
		var copies = new Object[] { fake.GetComponent<MeshFilter> ().sharedMesh, fake.GetComponent<Renderer> ().material };
		Engine.Hold ();
		Engine.Step (2);
		// After release the fake copy's mesh and material compare equal to null under Unity's
		// equality, while the real cube keeps its own.
		Assert.All (copies, copy => Assert.True (copy == null));
		Assert.True (Cube.GetComponent<MeshFilter> ().sharedMesh != null && Cube.GetComponent<Renderer> ().material != null);
		Assert.False (PlayerAnim.GetBool ("isGrabbing"));
		Assert.Equal ("cubes", Cube.transform.parent.name);
		Assert.False (fake.activeSelf);
		NoErrors ();
	}

	[Theory]
	[InlineData (11.5f, -5, 1, 0, 90, -1, 0)]
	[InlineData (18.5f, -5, -1, 0, 270, 1, 0)]
	[InlineData (15, -2.2f, 0, -1, 180, 0, 2)]
	[InlineData (15, -7.8f, 0, 1, 0, 0, -2)]
	public void TheGrabTurnsThePlayerToTheCubeAndPutsTheFakeCopyOneScreenAwayBySide (float x, float z, float sx, float sy, float angle, float screensX, float screensZ)
	{
		Level (1);
		GrabFrom (new Vector3 (x, 0, z), sx, sy);
		Assert.Equal (angle, Player.transform.eulerAngles.y, 1);
		var fake = Find ("fakeGrab (pushCube)").transform.position - Cube.transform.position;
		Assert.Equal (screensX * Width, fake.x, 2);
		Assert.Equal (screensZ * Height, fake.z, 2);
	}

	[Theory]
	[InlineData (false)]
	[InlineData (true)]
	public void ACubePushedOffItsFloorFallsSilentlyAndLandsWithSmokeButNotIntoAWall (bool wall)
	{
		Level (1);
		var floor = Find ("floor");
		// The floor is made a 40x1x100 box at the origin, and a lower layer-8 floor is placed at x
		// 40, so a push along +x carries the cube off the edge. The optional wall is on layer 13.
		floor.transform.position = new Vector3 (0, -0.5f, 0);
		floor.GetComponent<BoxCollider> ().size = new Vector3 (40, 1, 100);
		Scenes.Box (Scenes.Make ("lower", null, new Vector3 (40, -0.5f, -40), 8), new Vector3 (40, 1, 40));
		if (wall)
			Scenes.Box (Scenes.Make ("wall", null, new Vector3 (40, 1, -40), 13), new Vector3 (40, 2, 40));
		GrabFrom (new Vector3 (11.5f, 0, -5), 1, 0);
		Stick (1, 0, 50);
		// While falling the cube is on layer 19, silent, and no longer grabbed. After landing it
		// is back on 23 with smoke under it, unless it fell into the wall, where it stays on 19.
		Assert.Equal (19, Cube.layer);
		Assert.False (Cube.GetComponent<AudioSource> ().isPlaying);
		Assert.False (PlayerAnim.GetBool ("isGrabbing"));
		Engine.Step (60);
		Assert.Equal (wall ? 19 : 23, Cube.layer);
		if (wall) return;
		Assert.True (Cube.transform.position.z < -20);
		var smoke = Find ("decorSmokeEmitter").transform;
		Assert.Equal (Cube.transform.position.x, smoke.position.x, 2);
		Assert.True (smoke.GetChild (0).GetComponent<ParticleSystem> ().isPlaying);
		NoErrors ();
	}

	[Fact]
	public void ASavedCubePositionIsRestoredWhenTheLevelLoads ()
	{
		// The saved keys name level_4, so Level 4 restores (9, 1.5, 3) while Level 3 keeps its
		// cube at (15, 1.5, -5).
		PlayerPrefs.SetFloat ("level_4 pushCube posX", 9);
		PlayerPrefs.SetFloat ("level_4 pushCube posY", 1.5f);
		PlayerPrefs.SetFloat ("level_4 pushCube posZ", 3);
		Level (4);
		Assert.Equal (new Vector3 (9, 1.5f, 3), Cube.transform.position);
		Level (3);
		Assert.Equal (new Vector3 (15, 1.5f, -5), Cube.transform.position);
	}

	[Fact]
	public void AZoomCubeChangesTheCameraSizeWhileItIsGrabbed ()
	{
		Level (1);
		var stand = Scenes.Make ("zoomStand", null, new Vector3 (-15, -3, -25));
		Scenes.Box (stand, new Vector3 (1, 1, 1));
		// The zoom cube is a clone of pushCube parented to a stand. Grabbing it from x -18.5 makes
		// it sceneData.currentGrab.
		var zoom = Object.Instantiate (Cube, new Vector3 (-15, 1.5f, -25), Quaternion.identity);
		zoom.name = "pushCube zoom";
		zoom.transform.parent = stand.transform;
		zoom.AddComponent<ZoomCube_script> ();
		Engine.Step (2);
		GrabFrom (new Vector3 (-18.5f, 0, -25), 1, 0);
		Assert.Equal (zoom.transform, sceneData.currentGrab);
		Stick (1, 0, 10);
		// While the zoom cube is grabbed, pushing grows the main camera's size by more than 0.5
		// and playerCam matches it. After release, further pushes leave the size unchanged.
		Assert.True (Camera.main.orthographicSize > Scenes.cameraSize + 0.5f);
		Assert.Equal (Camera.main.orthographicSize, Find ("playerCam").GetComponent<Camera> ().orthographicSize);
		Engine.Hold ();
		Engine.Step (2);
		var size = Camera.main.orthographicSize;
		Stick (1, 0, 10);
		Assert.Equal (size, Camera.main.orthographicSize);
		NoErrors ();
	}
}
