using UnityEngine;
using Xunit;

public class ButtonTests : World
{
	static (GameObject button, Animator door) Button (float timerLimit)
	{
		var group = Scenes.Make ("doorGroup", null, new Vector3 (20, 0, 10));
		var door = Scenes.Make ("door", group.transform).AddComponent<Animator> ();
		Scenes.Make ("frame", group.transform);
		var button = Scenes.Make ("button", group.transform);
		Scenes.Box (button, new Vector3 (3, 1, 3), true);
		button.AddComponent<AudioSource> ();
		Scenes.Make ("line", button.transform).AddComponent<MeshRenderer> ();
		var b = button.AddComponent<button_script> ();
		b.timerLimit = timerLimit;
		b.mat = Scenes.Blank ();
		b.white = Scenes.Blank ();
		return (button, door);
	}

	[Fact]
	public void ABodyOnTheButtonOpensItsDoorUntilTimerLimitAfterItLeaves ()
	{
		Level (1);
		var (button, door) = Button (1);
		var body = Scenes.Make ("body", null, new Vector3 (40, 1, 10));
		body.AddComponent<Rigidbody> ();
		Scenes.Box (body, Vector3.one);
		Engine.Step (2);
		Assert.False (door.GetBool ("isTriggered"));
		body.transform.position = new Vector3 (20, 1, 10);
		Engine.Step (100);
		Assert.True (door.GetBool ("isTriggered"));
		body.transform.position = new Vector3 (40, 1, 10);
		Engine.Step (45);
		Assert.True (door.GetBool ("isTriggered"));
		Engine.Step (10);
		Assert.False (door.GetBool ("isTriggered"));
		NoErrors ();
	}
}
