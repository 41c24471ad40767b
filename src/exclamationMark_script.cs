/*
 * Parents this exclamation mark to the player and fades it with its first child by 0.02 alpha each
 * frame, destroying it once alpha is below zero, about 50 frames from alpha 1.
 */
using UnityEngine;

public class exclamationMark_script : MonoBehaviour {

	Renderer childRenderer;
	Renderer r;
	Transform player;

	void Start () {

		childRenderer = transform.GetChild(0).GetComponent<Renderer>();
		r = GetComponent<Renderer>();
		player = GameObject.Find("Player").transform;
		transform.parent = player;

	}
	
	void Update () {
		Color c = r.material.GetColor("_TintColor");
		c.a -= 0.02f;
		r.material.SetColor("_TintColor", c);
		childRenderer.material.SetColor("_TintColor", c);

		if(c.a < 0){
			Destroy(this.gameObject);
		}
	}
}
