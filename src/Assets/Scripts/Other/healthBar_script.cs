/*
 * Shows a health bar that follows the player, stays invisible, and briefly appears then fades when
 * health changes or a button is pressed. The child's x scale shows health as a fraction of 100. At
 * zero health the script signals the player, the light beams and the camera, then stops updating.
 */
using UnityEngine;
using System.Collections;

public class healthBar_script : MonoBehaviour 
{
	public int health = 100;

	private Transform p;
	private SpriteRenderer sr;
	private SpriteRenderer srChild;
	private bool playerDead;
	private GameObject mainCamera;

	// Use this for initialization
	void Start () 
	{
		// A stored value of 0 is treated as absent, so the default of 100 stays.
		if (PlayerPrefs.GetInt("player_health") != 0)
		{
			health = PlayerPrefs.GetInt("player_health");
		}

		p = GameObject.Find("Player").transform;
		
		sr = GetComponent<SpriteRenderer>();
		srChild = transform.GetChild(0).GetComponent<SpriteRenderer>();

		Color c = sr.material.color;
		c.a = 0;
		sr.material.color = c;
		srChild.material.color = c;

		mainCamera = GameObject.Find("Main Camera");

		// Health 100 gives a scale of 1, and health 50 gives 0.5.
		transform.GetChild(0).localScale = new Vector3(health * 0.01f,1,1);

		playerDead = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!playerDead)
		{
			if (Input.GetButtonDown("joystickButtonRight"))
			{
				setAlpha(1);
				StartCoroutine(fade());
			}
			Vector3 newPos = p.transform.position;
			newPos.y += 4.5f;
			transform.position = newPos;

			if (health <= 0)
			{
				// Health is clamped to 0, and the death messages are sent only once because
				// playerDead stops further Update work.
				health = 0;
				p.SendMessage("playDeadAnimation");
				sceneData.playerDead = true;

				if (GameObject.Find("lightBeam") != null)
				{
					GameObject.Find("lightBeam").SendMessage("turnOffLight");
				}
				if (GameObject.Find("lightBeamCube") != null)
				{
					GameObject.Find("lightBeamCube").SendMessage("turnOffLight");
				}

				mainCamera.SendMessage("turnSound", 0f);
				StartCoroutine(fade());
				playerDead = true;
			}
		}
	}
		
	void setHealth(int i)
	{
		// i is added to health, so negative values lower it.
		health += i;
		setAlpha(1);
		float newScale = health*0.01f;
		transform.GetChild(0).localScale = new Vector3(newScale,1,1);
		StartCoroutine(fade());
	}

	void setAlpha(float a)
	{
		Color c = sr.material.color;
		c.a = a;
		sr.material.color = c;
		srChild.material.color = c;
	}

	IEnumerator fade()
	{
		// Alpha falls 0.02 per frame, so from 1 the bar disappears after about 50 frames; the
		// final setAlpha(0) clears any small negative remainder.
		while(sr.material.color.a > 0)
		{
			Color c = sr.material.color;
			c.a -= 0.02f;
			setAlpha(c.a);
			yield return null;
		}
		setAlpha(0);
	}
}
