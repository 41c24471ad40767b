/*
 * Spawns a smoke puff at a random small scale with a random material under the smokes object.
 * While time scale is exactly 1, each frame fades it by 0.02 alpha and grows it, destroying it
 * once alpha is below zero.
 */
using UnityEngine;

public class runSmoke_script : MonoBehaviour {

	Renderer r;
	float maxSize;
	float scaleSpeed = 1.1f;
	float startScale; 
	public Material[] materials;

	void Start () {

		startScale = Random.Range(0.05f, 0.1f);
		maxSize = startScale * 4;
		r = GetComponent<Renderer>();

		r.material = materials[Random.Range(0, materials.Length)];

		transform.localScale *= startScale;

		transform.parent = GameObject.Find("smokes").transform;
	}

	void Update () {

		if(Time.timeScale == 1){

			Color c = r.material.GetColor("_TintColor");
			c.a -= 0.02f;
			r.material.SetColor("_TintColor", c);

			// Past four times the start scale, the growth factor shrinks by 2% a frame, slowing
			// the expansion.
			if(transform.localScale.x > maxSize){
				scaleSpeed *= 0.98f;
			}

			transform.localScale *= scaleSpeed;

			if(c.a < 0){
				Destroy(this.gameObject);
			}
		}
	}
}
