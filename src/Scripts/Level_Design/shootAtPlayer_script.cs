/*
 * Spawns an arrow at this object's position and rotation on start and then every two seconds,
 * while turning the object each frame to face directly away from the object named "Player".
 */
using UnityEngine;
using System.Collections;

public class shootAtPlayer_script : MonoBehaviour {
	Transform p;
	public GameObject arrow;

	void Start () {
		p = GameObject.Find("Player").transform;
		StartCoroutine(shootArrow());
	}

	void Update () {
		LookAwayFrom(p.position);
	}

	IEnumerator shootArrow() {
		GameObject newArrow = Instantiate(arrow, transform.position, transform.rotation);
		newArrow.GetComponent<arrow_script>().speed = 20;
		newArrow.gameObject.layer = 20;
		yield return new WaitForSeconds(2f);
		StartCoroutine(shootArrow());
	}

	void LookAwayFrom(Vector3 point) {
		// Reflects the point through this object's position: with self at (1,0,0) and the player
		// at (3,0,0), this gives (-1,0,0).
		point = 2 * transform.position - point;
		transform.LookAt(point);
	}
}
