/*
 * Every frame, moves this object to the followed target's x and z while keeping its own height.
 */
using UnityEngine;

public class followObject_script : MonoBehaviour {

	public Transform objectToFollow;
	
	void Start () {
	
	}
	
	void Update () {
		transform.position = new Vector3(objectToFollow.position.x, transform.position.y, objectToFollow.position.z);
	}
}
