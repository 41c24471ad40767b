/*
 * Keeps four children around the player, with offsets derived from the main orthographic camera's
 * view size.
 */
using UnityEngine;

public class ghostMaster_script : MonoBehaviour 
{
	private GameObject p;
	private Vector3 up;
	private Vector3 right;
	private Vector3 down;
	private Vector3 left;

	// Use this for initialization
	void Start () 
	{
		p = GameObject.Find("Player");

		transform.position = p.transform.position;

		placeGhosts();
	}
	
	void FixedUpdate () 
	{
		transform.position = p.transform.position;
	}

	void placeGhosts()
	{
		// The offsets are computed once in Start. For example, orthographic size 5 and aspect 1.5
		// give height 10 and width 15, so up and down sit 20 units away on z and left and right 15
		// units away on x.
		float cameraHeight = Camera.main.orthographicSize * 2.0f;
		float cameraWidth = cameraHeight * Camera.main.aspect;

		up = new Vector3(0, 0, cameraHeight*2);
		right = new Vector3 (cameraWidth, 0, 0);
		down = new Vector3(0, 0, -cameraHeight*2);
		left = new Vector3 (-cameraWidth, 0, 0);

		transform.GetChild(0).transform.localPosition = up;
		transform.GetChild (1).transform.localPosition = right;
		transform.GetChild (2).transform.localPosition = down;
		transform.GetChild (3).transform.localPosition = left;
	}
}
