/*
 * While this object is the current grab and the player animator reports grabbing, horizontal input
 * changes the main camera's orthographic size within a band around its starting value. After each
 * change it resizes a child camera, the camera's box collider and a cursor child to match, and
 * asks ghostMaster to place ghosts.
 */
using UnityEngine;

public class ZoomCube_script : MonoBehaviour {

	Animator playerAnimator;
	Vector3 lastPos;

	Transform ghostMaster;

	float initOrthSize;
	float maxDistance = 3.8f;
	void Start() {
		playerAnimator = GameObject.Find("Player").transform.GetChild(0).GetComponent<Animator>();
		ghostMaster = GameObject.Find("ghostMaster").transform;
		// Stops this collider from colliding with the parent's collider, so Start needs a parent
		// that has a Collider.
		Physics.IgnoreCollision(GetComponent<Collider>(), transform.parent.GetComponent<Collider>());
		initOrthSize = Camera.main.orthographicSize;
	}


	void FixedUpdate() {
		if (sceneData.currentGrab == transform) {
			updateOrthoSize();
		}
		lastPos = transform.position;
	}

	void OnCollisionStay(Collision coll) {
		if (coll.gameObject.name == "Player") {
		}
	}

	void updateOrthoSize() {
		float d = Input.GetAxis("Horizontal");

		// The limits are checked before the step, so the size can end up to 0.1 times the axis
		// value past initOrthSize ± maxDistance.
		if (d < 0 && Camera.main.orthographicSize < initOrthSize - maxDistance) {
			return;
		}
		if (d > 0 && Camera.main.orthographicSize > initOrthSize + maxDistance) {
			return;
		}

		if (playerAnimator.GetBool("isGrabbing") && Mathf.Abs(d) != 0) {
			if (d != 0) {
				Camera.main.orthographicSize += d * .1f;
			}
			float camAspect = 0.50968814f;
			float ghostPixelsPerUnit = 0.31330106f;
			float camOrthSize = Camera.main.orthographicSize;
			Camera.main.transform.GetChild(0).GetComponent<Camera>().orthographicSize = camOrthSize;
			Vector3 camPlaneSize = new Vector3(camOrthSize / ghostPixelsPerUnit, camOrthSize / camAspect, 200);
			BoxCollider boxCol = Camera.main.GetComponent<Collider>() as BoxCollider;
			boxCol.size = camPlaneSize;
			ghostMaster.SendMessage("placeGhosts");

			Transform cursorCube = Camera.main.transform.GetChild(4).transform;
			float backgroundOrthWidth = 2.9464285f;
			float backgroundOrthHeight = 1.1262798f;
			cursorCube.localScale = new Vector3(camOrthSize / backgroundOrthWidth, cursorCube.localScale.y, camOrthSize / backgroundOrthHeight);
		}
	}


}
