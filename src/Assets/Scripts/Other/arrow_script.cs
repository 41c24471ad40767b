/*
 * Launches a projectile with one force at start and keeps it facing its velocity while trailing
 * particles. On its first collision it plays impact effects and a sound, then either retargets the
 * camera and light beam or damages the object it hit. The impact objects found by name are shared
 * scene objects, so each hit moves and resets them. After a hit, fade stops the trail and fades
 * the projectile out until it is destroyed.
 */
using UnityEngine;
using System.Collections;

public class arrow_script : MonoBehaviour 
{
	public float speed;
	private Rigidbody rb;
	private GameObject lightBeam;
	private ParticleSystem shatter;
	private AudioSource audioSource;
	public AudioClip[] sounds;
	private bool fade;
	private Renderer r;
	private GameObject swordImpact;
	private Renderer swordImpactRenderer;
	private GameObject swordImpact2;
	private Renderer swordImpact2Renderer;
	private bool animImpact;
	public GameObject traceParticle;

	// Use this for initialization
	void Start () 
	{
		// A speed of zero means the player's arrowSpeed is used instead.
		if (speed == 0)
		{
			speed = GameObject.Find("Player").GetComponent<player_move_script>().arrowSpeed;
		}

		rb = GetComponent<Rigidbody>();

		// A single push along local backward, for example speed 5 gives a force of 1000; no
		// further force is applied.
		rb.AddRelativeForce(Vector3.back * (speed * 200));

		gameObject.name = "arrow";

		shatter = GameObject.Find("swordShatter").GetComponent<ParticleSystem>();
		lightBeam = GameObject.Find("lightBeam");

		audioSource = GetComponent<AudioSource>();

		r = GetComponent<Renderer>();

		swordImpact = GameObject.Find("swordImpact");
		swordImpactRenderer = swordImpact.GetComponent<Renderer>();

		swordImpact2 = GameObject.Find("swordImpact2");
		swordImpact2Renderer = swordImpact2.GetComponent<Renderer>();

		StartCoroutine(IgnoreCollisionAtStart());
	}
	
	void Update()
	{
		if(!fade)
		{
			// Integer Random.Range excludes its maximum, so randomSide is 0 or 1 and about half
			// the trail particles are tilted 45 degrees.
			int randomSide = Random.Range(0,2);
			int rotation = 0;
			if (randomSide == 0)
			{
				rotation = 45;
			}

			for(int i = 0; i<2; i++)
			{
				Vector3 randomPos = transform.position + transform.forward*Random.Range(-2f,2f);
				Instantiate(traceParticle, randomPos, Quaternion.Euler(0,0,rotation));
			}
		}
	}
	
	void FixedUpdate () 
	{
		if (rb.velocity != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(rb.velocity);
		}

		if (fade)
		{
			// Tint alpha falls 0.01 per physics step, so starting from 1 the object is destroyed
			// after about 96 steps.
			Color c = r.material.GetColor("_TintColor");
			c.a -= 0.01f;
			r.material.SetColor("_TintColor", c);
			if (c.a < 0.05f)
			{
				Destroy(GetComponent<Collider>());
				Destroy(gameObject);
			}
		}

		if (animImpact)
		{
			swordImpact.transform.localScale *= 1.015f;
			swordImpact2.transform.localScale *= 1.015f;
			// Both impact sprites take the alpha read from the first one; dropping 0.15 per step
			// from 1, it goes negative on the seventh step and the animation stops.
			Color c = swordImpactRenderer.material.GetColor("_TintColor");
			c.a -= 0.15f;
			swordImpactRenderer.material.SetColor("_TintColor", c);
			swordImpact2Renderer.material.SetColor("_TintColor", c);
			if (c.a < 0.0f)
			{
				animImpact = false;
			}
		}
	}

	void OnCollisionEnter(Collision c)
	{

		shatter.transform.position = transform.position;

		swordImpact.transform.position = transform.position;
		swordImpactRenderer.material.SetColor("_TintColor", new Color(1,1,1,1));
		swordImpact2Renderer.material.SetColor("_TintColor", new Color(1,1,1,1));
		swordImpact.transform.localScale = new Vector3(2,2,2);
		swordImpact2.transform.localScale = new Vector3(1,1,1);
		animImpact = true;

		shatter.Play();
		// Disabling the collider and making the body kinematic stops the projectile where it hit
		// and keeps further collisions from being handled.
		GetComponent<Collider>().enabled = false;
		rb.isKinematic = true;
		// The index is 0 to 3, so sounds needs at least four clips.
		audioSource.clip = sounds[Random.Range(0,4)];
		audioSource.Play();
		if (c.gameObject.tag == "cameraTargettable")
		{
			if (!lightBeam.GetComponent<moveLight_script>().followingTarget)
			{
				lightBeam.GetComponent<moveLight_script>().followingTarget = true;
			}
			Camera.main.GetComponent<cameraFollow_script>().target = c.transform;
			lightBeam.GetComponent<moveLight_script>().goToTransform(c.transform);
		}
		else if (c.gameObject.layer == 9)
		{
			c.gameObject.GetComponent<player_move_script>().setHealth(-10, -20, transform.position);
		}
		fade = true;
	}

	void OnBecameInvisible()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// For the first 0.1 seconds collisions with the player collider are ignored, so a new
	/// projectile does not hit the player.
	/// </summary>
	IEnumerator IgnoreCollisionAtStart()
	{
		Physics.IgnoreCollision(GetComponent<Collider>(), sceneData.playerCollider, true);
		yield return new WaitForSeconds(0.1f);
		Physics.IgnoreCollision(GetComponent<Collider>(), sceneData.playerCollider, false);
	}
}
