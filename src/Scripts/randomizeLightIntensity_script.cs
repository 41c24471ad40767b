/*
 * Flickers the attached light: its range is 8 + PingPong(time·speed, range), so it swings between
 * 8 and 8+range, with range re-rolled between 0.5 and 2 every 0.2–0.8 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class randomizeLightIntensity_script : MonoBehaviour
{

	Light l;
	float speed = 1;
	float range = 2;

	void Start ()
	{
		l = GetComponent<Light> ();
		StartCoroutine (randomizeRange ());
		l.shadowStrength = 0.6f;
	}

	void FixedUpdate ()
	{
		l.range = 8 + Mathf.PingPong (Time.time * speed, range);
	}

	IEnumerator randomizeRange ()
	{
		while (true) {
			range = UnityEngine.Random.Range (0.5f, 2);
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.2f, 0.8f));
		}
	}

	IEnumerator randomizeSpeed ()
	{
		while (true) {
			speed = UnityEngine.Random.Range (0.5f, 2.5f);
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.1f, 1.0f));
		}
	}
}
