/*
 * Fades a light up to 0.1 as the beam position in sceneData gets far from both the first and last
 * Path points on the XZ plane. Each distance maps to 0–1 across a 100-unit band ending at a
 * per-level limit for build indices 1–5.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class sunTuringOn_script : MonoBehaviour
{

	Light sun;
	Vector3 startPos;
	Vector3 endPos;
	float targetIntensity;
	float startDistanceLimit;
	float endDistanceLimit;

	void Start ()
	{
		sun = GetComponent<Light> ();

		Transform path = GameObject.Find ("Path").transform;
		startPos = path.GetChild (0).position;
		endPos = path.GetChild (path.childCount - 1).position;

		targetIntensity = 0.1f;
		sun.intensity = 0.0f;

		int level = SceneManager.GetActiveScene ().buildIndex;
		// For other build indices both limits stay 0, so every distance maps to 1 and the light
		// sits at 0.1.
		if (level == 1) {
			startDistanceLimit = 270;
			endDistanceLimit = 270;
		}
		if (level == 2) {
			startDistanceLimit = 200;
			endDistanceLimit = 160;
		} else if (level == 3) {
			startDistanceLimit = 180;
			endDistanceLimit = 180;
		} else if (level == 4) {
			startDistanceLimit = 675;
			endDistanceLimit = 200;
		} else if (level == 5) {
			startDistanceLimit = 350;
			endDistanceLimit = 250;
		} 
	}

	void Update ()
	{
		float startDist = xzDistance (startPos, sceneData.lightBeamPos);
		float endDist = xzDistance (sceneData.lightBeamPos, endPos);
		// For example, in level 2 a start distance of 150 falls in the 100–200 band and gives 0.5,
		// or 0.05 of intensity.
		float intensity1 = Map (0.0f, 1.0f, startDistanceLimit - 100, startDistanceLimit, startDist);
		float intensity2 = Map (0.0f, 1.0f, endDistanceLimit - 100, endDistanceLimit, endDist);

		// One value at 0 and the other at 1 turns the light off, and both at 1 gives full
		// intensity. Otherwise a partial start value wins over a partial end value, and both at 0
		// leaves the intensity unchanged.
		if (intensity1 == 0.0f && intensity2 == 1.0f) {
			sun.intensity = 0.0f;
			return;
		}
		if (intensity1 == 1.0f && intensity2 == 0.0f) {
			sun.intensity = 0.0f;
			return;
		}

		if (intensity1 == 1.0f && intensity2 == 1.0f) {
			sun.intensity = targetIntensity;
			return;
		}
		if (intensity1 != 0.0f && intensity1 != 1.0f) {
			sun.intensity = intensity1 * targetIntensity;
			return;
		} 
		if (intensity2 != 0.0f && intensity2 != 1.0f) {
			sun.intensity = intensity2 * targetIntensity;
			return;
		}
	}

	/// <summary>
	/// Clamps to from or to outside [from2, to2] and maps linearly inside it.
	/// </summary>
	float Map (float from, float to, float from2, float to2, float value)
	{
		if (value <= from2) {
			return from;
		} else if (value >= to2) {
			return to;
		} else {
			return (to - from) * ((value - from2) / (to2 - from2)) + from;
		}
	}

	float xzDistance (Vector3 t1, Vector3 t2)
	{
		Vector2 v1 = new Vector2 (t1.x, t1.z);
		Vector2 v2 = new Vector2 (t2.x, t2.z);
		return Vector2.Distance (v1, v2);
	}
}
