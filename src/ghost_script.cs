/*
 * Makes a ghost copy mirror the player's pose. Start caches twelve player transforms by fixed
 * child indices. Each physics step copies the player's rotation to this object and each cached
 * transform's local rotation and position onto the bone at the same index.
 */
using UnityEngine;

public class ghost_script : MonoBehaviour {

	private Transform player;
	public Renderer[] renderers;
	public Transform[] bones = new Transform[12];
	public Transform[] playerBones = new Transform[12];


	void Start () {

		player = GameObject.Find("Player").transform;
		// These child indices must match the player's hierarchy, and bones must list the ghost's
		// transforms in the same order.
		playerBones[0] = player.GetChild(0).transform;
		playerBones[1] = playerBones[0].GetChild(0);
		playerBones[2] = playerBones[1].GetChild(0);
		playerBones[3] = playerBones[0].GetChild(1);
		playerBones[4] = playerBones[3].GetChild(0);
		playerBones[5] = playerBones[0].GetChild(2);
		playerBones[6] = playerBones[5].GetChild(1);
		playerBones[7] = playerBones[6].GetChild(2);
		playerBones[8] = playerBones[6].GetChild(5);
		playerBones[9] = playerBones[8].GetChild(0);
		playerBones[10] = playerBones[6].GetChild(6);
		playerBones[11] = playerBones[10].GetChild(0);

		updateBones();
	}

	void FixedUpdate () {

		updateBones();
	}


	void updateBones () {

		transform.rotation = player.rotation;

		// The loop runs over bones, so bones must not hold more than playerBones' twelve entries.
		for(int i = 0; i < bones.Length; i++ )  
		{
			bones[i].transform.localRotation = playerBones[i].transform.localRotation;
			bones[i].transform.localPosition = playerBones[i].transform.localPosition;
		}
	}
}
