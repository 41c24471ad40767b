/*
 * Keeps this object at the player's position every frame.
 */
using UnityEngine;

public class ghosts_script : MonoBehaviour {

	private Transform player;

	void Start () {

		player = GameObject.Find("Player").transform;

	}

	void Update () {

		transform.position = player.position;
	}
}
