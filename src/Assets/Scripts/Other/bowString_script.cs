/*
 * Each physics step, this moves the line's second point to the first child's local position, so
 * the string follows that child.
 */
using UnityEngine;

public class bowString_script : MonoBehaviour 
{
	private LineRenderer l;
	private Transform middlePos;

	// Use this for initialization
	void Start () 
	{
		l = GetComponent<LineRenderer>();

		middlePos = transform.GetChild(0);
	}
	
	void FixedUpdate () 
	{

		l.SetPosition(1, middlePos.localPosition);
	}
}
