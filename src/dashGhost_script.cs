/*
 * Flips this object's texture through the listed frames, one every 0.05 seconds by restarting the
 * coroutine, and destroys the object once the last frame has been set.
 */
using UnityEngine;
using System.Collections;

public class dashGhost_script : MonoBehaviour {

	public Texture2D[] dashGhostTxt;
	private Renderer r;
	private int index;

	void Start () {

		r = GetComponent<Renderer>();
		StartCoroutine(changeTexture());
	}

	IEnumerator changeTexture () {

		r.material.SetTexture("_MainTex", dashGhostTxt[index]);
		index ++;

		if(index > dashGhostTxt.Length - 1){
			index = 0;
			Destroy(this.gameObject);
		}

		yield return new WaitForSeconds(0.05f);

		StartCoroutine(changeTexture());
	}
}
