/*
 * Checks that a sword hit on an object on layer 14 tagged cameraTargettable makes it the target of
 * cameraFollow_script, of sceneData and of the light. It also checks that the camera moves closer
 * to a point 68 units behind the target along z.
 */
using UnityEngine;
using Xunit;

public class CameraTests : World
{
	[Fact]
	public void ASwordHitOnACameraTargettableMakesItTheCameraTargetAndTheCameraMovesToIt ()
	{
		Level (1);
		var target = Scenes.Make ("target", null, new Vector3 (0, 2, -7.5f), 14, "cameraTargettable");
		Scenes.Box (target, new Vector3 (2, 4, 1));
		Player.GetComponent<player_move_script> ().hasSword = true;
		var cam = Camera.main.transform;
		float before = Vector3.Distance (cam.position, new Vector3 (0, cam.position.y, -7.5f - 68));
		Press ("xButton");
		Engine.Step (10);
		Assert.Equal (target.transform, cam.GetComponent<cameraFollow_script> ().target);
		Assert.Equal (target.transform, sceneData.currentCameraTarget);
		Assert.Equal (target.transform, Light.currentTarget);
		Assert.True (Vector3.Distance (cam.position, new Vector3 (0, cam.position.y, -7.5f - 68)) < before);
		NoErrors ();
	}
}
