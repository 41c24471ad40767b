/*
 * Gives each trail particle a random size, rise speed, fade speed and shrink factor, then moves,
 * fades and shrinks it every physics step.
 */
using UnityEngine;

public class particleArrow_script : MonoBehaviour 
{
	private SpriteRenderer r;
	float upSpeed;
	float fadeSpeed;
	float decScale;

	// Use this for initialization
	void Start () 
	{
		r = GetComponent<SpriteRenderer>();
		float randomScale = Random.Range(0.002f,0.3f);
		transform.localScale = new Vector3(randomScale,randomScale,randomScale);
		upSpeed = Random.Range(0.005f,0.05f);
		fadeSpeed = Random.Range(0.0001f,0.001f);
		decScale = Random.Range(0.9f,0.95f);
	}

	void FixedUpdate()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y + upSpeed, transform.position.z);
		r.color = new Color(r.color.r, r.color.g, r.color.b, r.color.a - fadeSpeed);
		// Scale is multiplied by 0.90 to 0.95 each step, so the particle shrinks by 5 to 10
		// percent per step.
		transform.localScale *= decScale;

		if (r.color.a <= 0.99f)
		{
			Destroy(gameObject);
		}
	}
}
