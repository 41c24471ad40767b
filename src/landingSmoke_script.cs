/*
 * Plays a landing dust burst from the first three child particle systems, sized by intensity, and
 * stops them after half a second. Messages can set intensity, start a burst, or move the burst to
 * a cube's position with intensity 100.
 */
using UnityEngine;
using System.Collections;


public class landingSmoke_script : MonoBehaviour {

	private GameObject mainCamera;
	private float intensity = 2f;
	private ParticleSystem[] smokesEmitters = new ParticleSystem[3];

	void Start () {

		for(int i = 0; i < smokesEmitters.Length; i++){
			smokesEmitters[i] = transform.GetChild(i).GetComponent<ParticleSystem>();
		}

		mainCamera = GameObject.Find("Main Camera");
	}

	void Update () {
		
	}

	IEnumerator emitSmoke(){

		for(int i = 0; i < smokesEmitters.Length; i++){
			// Example: intensity 100 gives 5, clamped to 3.5; the default 2 gives 0.1, raised to
			// 0.8.
			float startSize = Mathf.Clamp(intensity * 0.05f, 0.8f, 3.5f);
			smokesEmitters[i].startSize = startSize;
			smokesEmitters[i].Play();
			// Sent inside the loop, so the fourth child's impact and the camera quake are each
			// triggered three times per burst.
			transform.GetChild(3).SendMessage("playImpact", intensity * 0.8f);
			mainCamera.SendMessage("setQuake", intensity * 0.005f); 
		}
		
		yield return new WaitForSeconds(0.5f);
		
		for(int i = 0; i < smokesEmitters.Length; i++){
			smokesEmitters[i].Stop();
		}
	}

	void emitSmokes(){

		StartCoroutine(emitSmoke());
	}

	void emitCubeSmokes(Transform t){

		Vector3 v = t.position;
		intensity = 100;
		v.y = 0.8f;
		transform.position = v;
		StartCoroutine(emitSmoke());
	}

	void SetIntensity (float f){

		intensity = f;
	}
}
