/*
 * Spawns prefabs from go around the model, positions and fades reused dash trail and dash flash
 * objects, tints the shared player materials and forwards some events to the parent. Start must
 * run first, as it finds each scene object by name and caches what the private methods, reached by
 * name from outside, rely on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class instantiate_in_anim_script : MonoBehaviour {

	/// <summary>
	/// Emission is written to these materials themselves, so every renderer sharing them changes;
	/// 0.7 grey is the resting level Start sets and damageColor returns to.
	/// </summary>
	public Material[] playerMat;
	/// <summary>
	/// Indices used here: 0 impact, 1 ghost, 3 exclamation mark, 4 run smoke, 5 arrow.
	/// </summary>
	public GameObject[] go;
	Rigidbody rb;
	GameObject smokeEmitter;
	private Color refColor;
	public Transform sword;
	Transform lightBeam;
	Transform player;
	GameObject popUp;
	GameObject dashTrail;
	TrailRenderer dashTrail_TrailRenderer;
	GameObject dashFx_00;
	Renderer dashFx_00_renderer;
	GameObject dashFx_01;
	Renderer dashFx_01_renderer;
	ParticleSystem landing_ParticleSys;

	void Start () {

		player = GameObject.Find("Player").transform;
		rb = transform.parent.GetComponent<Rigidbody>(); 
		smokeEmitter = GameObject.Find("smokeEmitter");
		for (int i = 0; i < playerMat.Length; i++)
		{
			playerMat[i].SetColor("_EmissionColor", new Color(0.7f, 0.7f, 0.7f));
		}

		// Falls back to lightBeamCube when no lightBeam object exists.
		if(GameObject.Find("lightBeam") != null){
			lightBeam = GameObject.Find("lightBeam").transform;
		}else{
			lightBeam = GameObject.Find("lightBeamCube").transform;
		}

		dashTrail = GameObject.Find("player_trail");
		dashTrail_TrailRenderer = dashTrail.GetComponent<TrailRenderer>(); 

		dashFx_00 = GameObject.Find("dashFx_00");
		dashFx_00_renderer = dashFx_00.GetComponent<Renderer>();
		dashFx_00.SetActive(false);

		dashFx_01 = GameObject.Find("dashFx_01");
		dashFx_01_renderer = dashFx_01.GetComponent<Renderer>();
		dashFx_01.SetActive(false);

		popUp = GameObject.Find("PopUp");

		landing_ParticleSys = GameObject.Find("Particle_System_Landing").GetComponent<ParticleSystem>();
		// The landing system plays with emission off and its shape bound to this skinned mesh, so
		// emitDyingParticles only has to toggle emission.
		landing_ParticleSys.Play();
		ParticleSystem.EmissionModule em = landing_ParticleSys.emission;
		ParticleSystem.ShapeModule sh = landing_ParticleSys.shape;
		sh.skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		em.enabled = false;
	}

	void parentDashTrail (){

		// Attaches the trail 3 units below the player; after 0.356 s unparentTrail moves it under
		// PopUp, so it stops following and the streak stays behind.
		dashTrail.transform.parent = player;
		dashTrail.transform.localPosition = new Vector3(0, -3, 0);
		dashTrail_TrailRenderer.enabled = true;

		StartCoroutine(unparentTrail());
	
	}

	IEnumerator unparentTrail () {

		yield return new WaitForSeconds(0.356f);
		dashTrail.transform.parent = popUp.transform;
	}

	void InstantiateImpactInAnim () {

		Vector3 v = new Vector3(transform.position.x,
		                        transform.position.y - 1.5f,
		                        transform.position.z);
		Instantiate(go[0], v, transform.rotation);
	}

	void InstantiateGhost (float f) {

		// Places the ghost one unit against the direction of travel on x and z and one unit up; at
		// zero velocity the offset is zero. f becomes the alpha of its own material copy.
		Vector3 dir = rb.velocity.normalized;

		Vector3 v = new Vector3(transform.position.x - dir.x,
		                        transform.position.y + 1f,
		                        transform.position.z - dir.z);
		GameObject g = Instantiate(go[1], v, transform.rotation);

		Renderer r = g.GetComponent<Renderer>();
		Color c = r.material.GetColor("_TintColor");
		c.a = f;
		r.material.SetColor("_TintColor", c);

	}

	void InstantiateSmokeDash () {

		Vector3 v = new Vector3(transform.position.x,
		                        transform.position.y - 2f,
		                        transform.position.z);

		dashFx_00.SetActive(true);
		dashFx_00_renderer.material.SetColor("_TintColor", new Color(255, 255, 255, 0.6f));
		dashFx_00.transform.position = v;
		dashFx_00.transform.eulerAngles = new Vector3(90, transform.eulerAngles.y, 0);

		dashFx_01.SetActive(true);
		dashFx_01_renderer.material.SetColor("_TintColor", new Color(255, 255, 255, 0.6f));
		dashFx_01.transform.position = v;
		dashFx_01.transform.eulerAngles = new Vector3(90, transform.eulerAngles.y, 0);

		dashFx_00_renderer.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
		dashFx_01_renderer.transform.localScale = new Vector3(2.2f, 2.2f, 2.2f);


		StartCoroutine(fadeDashFx());
	}

	IEnumerator fadeDashFx () {

		// Only dashFx_00's alpha ends the loop: 0.6 drops below zero after 7 frames, growing its
		// scale from 2.5 to about 9, while dashFx_01 is already negative after 5. Both objects
		// stay active once faded.
		while(dashFx_00_renderer.material.GetColor("_TintColor").a > 0){
			
			Color c = dashFx_00_renderer.material.GetColor("_TintColor");
			Color c_01 = dashFx_01_renderer.material.GetColor("_TintColor");
			c.a -= 0.09f;
			c_01.a -= 0.13f;
			dashFx_00_renderer.material.SetColor("_TintColor", c);
			dashFx_01_renderer.material.SetColor("_TintColor", c_01);

			dashFx_00_renderer.transform.localScale *= 1.2f;
			dashFx_01_renderer.transform.localScale *= 1.1f;

			yield return null;
		}
	}

	void resetCloth(){
	
		transform.parent.SendMessage("startCoroutineResetCloth");
	}

	void stopPlayer(){

		transform.parent.SendMessage("stopPlayer");
	}

	void emitLandingSmoke () {

		Vector3 v = new Vector3(transform.position.x,
		                        transform.position.y - 1.2f,
		                        transform.position.z);

		smokeEmitter.transform.position = v;
		smokeEmitter.SendMessage("emitSmokes");
	
	}

	void InstantiateExclamationMark () {

		Vector3 v = new Vector3(transform.position.x,
		                        transform.position.y + 5f,
		                        transform.position.z);
	    Instantiate(go[3], v, transform.rotation);
	}

	void InstantiateRunSmoke(){
		
		// Scatters five puffs within 0.5 units on x and z, 1.8 below the pivot, each turned 90
		// degrees about x.
		for(int i = 0; i < 5; i++){
			float range = 0.5f;
			Vector3 v = new Vector3(transform.position.x + Random.Range(-range, range),
			                        transform.position.y - 1.8f,
			                        transform.position.z + Random.Range(-range, range));
			
			GameObject g = Instantiate(go[4], v, Quaternion.identity);
			g.transform.eulerAngles = new Vector3(90, 0, 0);
		}
	}

	void damageMaterialBright (float f) {

		for (int i = 0; i < playerMat.Length; i++)
		{
			playerMat[i].SetColor("_EmissionColor", new Color(f, f, f));
			// Starts one damageColor per material, and each one reads playerMat[0] and writes
			// every material.
			StartCoroutine(damageColor());
		}

	}

	IEnumerator damageColor() {

		Color c = playerMat[0].GetColor("_EmissionColor");
		float inc = 0;
		// The lerp factor grows 0.0125 per frame, so after 80 frames it reaches 1 and the colour
		// lands on 0.7; if f is 0.7 or less the loop never runs and the emission stays at f.
		while(c.r > 0.7f){

			c = Color.Lerp(c, new Color(0.7f, 0.7f, 0.7f), inc);

			for (int i = 0; i < playerMat.Length; i++)
			{
				playerMat[i].SetColor("_EmissionColor", c );
			}
			inc += 0.0125f;
			yield return null ;
		}
	}

	void activeDeadMenu () {

		GameObject.Find("menu").transform.GetChild(1).gameObject.SetActive(true);
	}

	void materialToWhite(){

		StartCoroutine(materialToWhiteCor());
	}

	IEnumerator materialToWhiteCor() {

		Color c = playerMat[0].GetColor("_EmissionColor");
		while(c.r < 150){
			
			// Each frame moves a fraction deltaTime*0.005 of the gap toward 150; at 60 fps the
			// first step from 0.7 adds about 0.012.
			c = Color.Lerp(c, new Color(150, 150, 150, 0), Time.deltaTime * 0.005f);
			
			for (int i = 0; i < playerMat.Length; i++)
			{
				playerMat[i].SetColor("_EmissionColor", c);
			}
			
			yield return null;
		} 
	}

	void instantiateArrow (){

		// Spawns the arrow at a fixed descendant of the model, found by child index.
		Vector3 v = transform.GetChild(2).GetChild(1).GetChild(5).position;

		Instantiate(go[5], v, transform.rotation);

	}

	void startCoroutineRunSmoke () {

		StartCoroutine(routineRunSmoke());
	}

	IEnumerator routineRunSmoke () {

		// Five puffs every 0.1 s while speed exceeds 10 and bButton is held; releasing either ends
		// it at the next check.
		while(rb.velocity.magnitude > 10f && Input.GetButton("bButton")){

			InstantiateRunSmoke();

			yield return new WaitForSeconds(0.1f);
		}

	}

	void turnLightBeamOn () {

		// Level_1 never gets the beam turned on.
		if(SceneManager.GetActiveScene().name != "Level_1"){
			lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
			lightBeam.transform.GetChild(1).gameObject.SetActive(true);
		}

	}

	void dyingParticle () {

		StartCoroutine(emitDyingParticles());
	}

	IEnumerator emitDyingParticles () {

		ParticleSystem.EmissionModule em = landing_ParticleSys.emission;
		em.enabled = true;
		yield return new WaitForSeconds(0.3f);
		em.enabled = false;
	}
}
