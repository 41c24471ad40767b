/*
 * Animates an impact ring that starts invisible. On playImpact a coroutine widens it in x and z
 * and fades it each frame, then resets scale to 1 and alpha to 0.2.
 */
using UnityEngine;
using System.Collections;

public class player_impact_script : MonoBehaviour {
	private Renderer r;
	private bool play = false;

	void Start () {

		r = GetComponent<Renderer>();
		Color c = r.material.GetColor("_TintColor"); 
		c.a = 0;
		r.material.SetColor("_TintColor", c);
	}
	
	void Update () {
		
	}

	IEnumerator playImpactCor (){

		float t = 0;

		while(t < 1){
			
			Vector3 newScale = transform.localScale; 
			newScale.x *= 1 + t/7f;
			newScale.z *= 1 + t/7f;
			transform.localScale = newScale;

			if(r != null)
			{
				Color c = r.material.GetColor("_TintColor");
				// MoveTowards(1, 0, t) equals 1 − t for t from 0 to 1, so alpha falls as t rises.
				c.a = Mathf.MoveTowards(1, 0, t);
				r.material.SetColor("_TintColor", c);
			}

			// Each step moves t about 12.5% of the way toward 1.1 (sin of 0.04π), so t passes 1
			// after about 18 frames and the loop ends.
			t = Sinerp(t, 1.1f, 0.08f);
			yield return null;
		}

		resetImpact();
	}

	public static float Sinerp( float start, float end, float value)
	{
		return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	}

	void playImpact (){

		StartCoroutine(playImpactCor());

		resetImpact();
	}

	void resetImpact(){

		transform.localScale = new Vector3(1, 1, 1);
		if(r != null)
		{
			Color c = r.material.GetColor("_TintColor"); 
			c.a = 0.2f;
			r.material.SetColor("_TintColor", c);
		}
	}

}
