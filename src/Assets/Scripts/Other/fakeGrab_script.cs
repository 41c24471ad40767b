/*
 * Shows a half-transparent copy of a linked object. Once per enable, when the copy is on screen,
 * the linked object is off screen and the grab button is held, the linked object is dropped at the
 * copy's position if there is no ground below.
 */
using UnityEngine;

public class fakeGrab_script : MonoBehaviour 
{
	private Renderer r;
	public Transform linkedObj;
	public Transform father;
	private bool flag;

	// Use this for initialization
	void Start () 
	{
		r = GetComponent<Renderer>();
		var c = linkedObj.GetComponent<Renderer>().material.color;
		c.a = 0.5f;
		r.material.color = c;

		r.material.SetTexture("_MainTex",linkedObj.GetComponent<Renderer>().material.GetTexture("_MainTex"));
	}

	void OnEnable()
	{
		flag = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// flag is set even when ground is found, so only one check runs until OnEnable resets it.
		if (r.isVisible && Input.GetButton("yButton") && !linkedObj.GetComponent<Renderer>().isVisible && !flag)
		{
			checkFall();
			flag = true;
		}
	}

	void checkFall()
	{
		if(!onGround())
		{
			linkedObj.transform.position = transform.position;
			linkedObj.transform.parent = father;
			GameObject.Find("Player").transform.GetChild(0).GetComponent<Animator>().SetBool("isGrabbing", false);
			gameObject.SetActive(false);
		}
	}

	bool onGround()
	{
		// Casts 5 units straight down, testing only layer 8.
		bool b = Physics.Linecast(transform.position,new Vector3(transform.position.x,transform.position.y-5f,transform.position.z),1 << 8);
		if (b)
		{
			return true;
		}
		return false;
	}
}
