/*
 * Reacts to the sword touching a non-trigger collider. It raycasts from the player to find a
 * contact point, moves a shatter effect and two impact sprites there and plays a random hit sound.
 * On certain layers, unless the object is tagged destroyable, it plays a recoil animation. On
 * objects tagged cameraTargettable it also points the camera and the light beam at the struck
 * object. Update grows both sprites and fades them until transparent.
 */
using UnityEngine;

public class swordHand_script : MonoBehaviour {

	ParticleSystem shatter;
	GameObject player;
	GameObject lightBeam;
	AudioSource audioSource;
	public AudioClip[] sounds;
	GameObject swordImpact;
	Renderer swordImpactRenderer;
	GameObject swordImpact2;
	Renderer swordImpact2Renderer;
	bool animImpact = true;

	void Start () {

		shatter = GameObject.Find("swordShatter").GetComponent<ParticleSystem>();
		player = GameObject.Find("Player");
		lightBeam = GameObject.Find("lightBeam");
		audioSource = GetComponent<AudioSource>();

		swordImpact = GameObject.Find("swordImpact");
		swordImpactRenderer = swordImpact.GetComponent<Renderer>();

		swordImpact2 = GameObject.Find("swordImpact2");
		swordImpact2Renderer = swordImpact2.GetComponent<Renderer>();
	}

	void Update () {

		if(animImpact){

			swordImpact.transform.localScale *= 1.015f;
			swordImpact2.transform.localScale *= 1.015f;
			// Alpha is read from the first sprite and written to both so they fade in step; from 1
			// it lasts about ten frames.
			Color c = swordImpactRenderer.material.GetColor("_TintColor");
			c.a -= 0.1f;
			swordImpactRenderer.material.SetColor("_TintColor", c);
			swordImpact2Renderer.material.SetColor("_TintColor", c);

			if(c.a < 0){
				animImpact = false;
			}
		}

	}

	void OnTriggerEnter (Collider c) {

		if(c.isTrigger == false){
			RaycastHit hit;
			// The first ray runs along world forward and only hits the struck collider's layer; if
			// it misses, a second ray aims at the collider's centre.
			bool b = Physics.Raycast(player.transform.position,
			                    Vector3.forward,
			                    out hit,
			                    10f,
			                    1 << c.gameObject.layer);
			
			if(!b){
				b = Physics.Raycast(player.transform.position,
				               c.transform.position - player.transform.position,
				               out hit,
				               10f,
				               1 << c.gameObject.layer);
			}
			
			shatter.transform.position = hit.point;

			swordImpact.transform.position = hit.point;
			swordImpactRenderer.material.SetColor("_TintColor", new Color(1, 1, 1, 1));
			swordImpact2Renderer.material.SetColor("_TintColor", new Color(1, 1, 1, 1));
			swordImpact.transform.localScale = new Vector3(2f, 2f, 2f) ;
			swordImpact2.transform.localScale = new Vector3(1f, 1f, 1f) ;
			animImpact = true;

			shatter.Play();


			int layer = c.gameObject.layer;
			bool touchingWall = layer == 23 || 
				layer == 14 || 
				layer == 13;


			// The integer overload of Random.Range excludes 4, so one of the first four clips is
			// picked and sounds needs at least four entries.
			audioSource.clip = sounds[Random.Range(0, 4)];
			audioSource.Play();


			if(touchingWall && c.gameObject.tag != "destroyable"){

				player.GetComponent<player_move_script>().playEventAnim(4, -10);

				if(c.gameObject.tag == "cameraTargettable"){

					// The first such hit switches the light beam into following mode.
					if(lightBeam.GetComponent<moveLight_script>().followingTarget == false){
						lightBeam.GetComponent<moveLight_script>().followingTarget = true;
					}
		
					Camera.main.GetComponent<cameraFollow_script>().target = c.transform;
					lightBeam.GetComponent<moveLight_script>().goToTransform(c.transform);

				}
			}
		}
	}
}
