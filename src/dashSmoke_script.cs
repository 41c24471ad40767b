/*
 * Slides along dir with its y forced to -1, then destroys itself 0.65 below its starting height.
 */
using UnityEngine;

public class dashSmoke_script : MonoBehaviour {

	public Vector3 dir;
	private float startPosY;

	void Start () {

		dir.y = -1f;

		startPosY = transform.position.y;

		
	}

	void Update () {

		transform.Translate(dir * (Time.deltaTime * 8f));

		if(transform.position.y < startPosY - 0.65){
			Destroy(this.gameObject);
		}
	}
}
