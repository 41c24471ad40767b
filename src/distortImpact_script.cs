/*
 * playImpact starts a distortion ripple that Update widens 15% per frame on x and z while lowering
 * _BumpAmt by 3, hiding it at zero scale once that goes negative.
 */
using UnityEngine;

public class distortImpact_script : MonoBehaviour {

	private Renderer r;
	private bool play;

	void Start () {
		
		r = GetComponent<Renderer>();
	}

	void Update () {
	
		if(play){
			Vector3 v = transform.localScale;
			v.x *= 1.15f;
			v.z *= 1.15f;
			transform.localScale = v;

			float f = r.material.GetFloat("_BumpAmt");
			f -= 3f;
			r.material.SetFloat("_BumpAmt", f);

			if(f < 0){
				play = false;
				transform.localScale *= 0;
			}
		}
	}

	void playImpact (float f){

		if(f > 110){
			f = 110;
		}

		// For example, 200 clamps to 110 and halves to 55, which goes negative on the 19th playing
		// frame.
		f *= 0.5f;

		r.material.SetFloat("_BumpAmt", f);

		play = true;
		transform.localScale = new Vector3(2, 2, 2);

	}
}
