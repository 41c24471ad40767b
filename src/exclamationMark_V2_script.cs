/*
 * Keeps an exclamation mark upright and, on request, fades it and its first child together before
 * disabling the object.
 */
using UnityEngine;
using System.Collections;

public class exclamationMark_V2_script : MonoBehaviour {

	private Renderer childrenderer;
	private Renderer rend;
	private Color startColor;

	void Start () {

		childrenderer = transform.GetChild(0).gameObject.GetComponent<Renderer>();
		rend = GetComponent<Renderer>();
		startColor = rend.material.GetColor("_TintColor");

	}
	
	void Update () {

		transform.eulerAngles = Vector3.zero;
	}


	void OnEnable(){

		// OnEnable also fires before Start on first activation, when the renderers and start
		// colour are not cached yet; the frame-count check skips that case, so only later
		// re-enables restore the start alpha.
		if(Time.frameCount > 10){
			rend.material.SetColor("_TintColor", startColor);
			childrenderer.material.SetColor("_TintColor", startColor);
		}
	}


	public void fadeCor () {
		
		StartCoroutine(fade());
	}

	IEnumerator fade () {

		// Alpha drops 0.025 per frame, so a fade from alpha 1 lasts about 40 frames.
		while(rend.material.GetColor("_TintColor").a > 0){
			Color c = rend.material.GetColor("_TintColor");
			c.a -= 0.025f;
			rend.material.SetColor("_TintColor", c);
			childrenderer.material.SetColor("_TintColor", c);

			yield return null;
		}

		gameObject.SetActive(false);
	}

}
