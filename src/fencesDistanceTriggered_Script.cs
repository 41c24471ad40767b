/*
 * Sinks a fence's planks 6.4 units at start, then raises them one by one, with a camera quake and
 * a player reaction, once the player has begun moving and comes within 35 units. waitPlayerToMove
 * holds FixedUpdate off through wait, triggered lets the trigger fire only once, and moveUpPlanks
 * starts a moveOnePlank coroutine per plank 0.005 s apart before disabling the component.
 */
using UnityEngine;
using System.Collections;

public class fencesDistanceTriggered_Script : MonoBehaviour {

	Transform player;
	Transform[] planks;
	bool triggered;
	bool wait;

	void Start () {

		planks = new Transform[transform.childCount];
		player = GameObject.Find("Player").transform;

		for(int i = 0, l = transform.childCount; i < l; i ++){
			planks[i] = transform.GetChild(i);
			planks[i].position = new Vector3(planks[i].position.x,
			                                 planks[i].position.y - 6.4f,
			                                 planks[i].position.z);
		}

		// When the player is stationary, waitPlayerToMove sets wait before its first yield, so
		// FixedUpdate is held off from the very first step.
		StartCoroutine("waitPlayerToMove");
	}

	void FixedUpdate () {

		if(wait == false){
			if(planks[0].GetChild(0).gameObject.layer == 16){
				return;
			}

			float d = Vector3.Distance(transform.position, player.position);

			if(d < 35f && triggered == false){
				player.GetChild(0).GetComponent<Animator>().SetFloat("eventIndex", 0);
				player.GetChild(0).GetComponent<Animator>().Play("player_events");
				player.GetComponent<player_move_script>().lookAtTarget = transform.position;
				StartCoroutine("moveUpPlanks");
				triggered = true;
				Camera.main.SendMessage("setQuake", 2f);
				Camera.main.SendMessage("setIntensity", 1f);
			}
		}
	}

	IEnumerator moveUpPlanks () {

		int index = 0;

		while(index < transform.childCount){

			StartCoroutine("moveOnePlank", index);

			index ++;
			yield return new WaitForSeconds(0.005f);
		}

		yield return new WaitForSeconds(0.1f);

		// Disabling stops FixedUpdate, but the moveOnePlank coroutines already running still
		// finish.
		enabled = false;
	}

	IEnumerator waitPlayerToMove () {

		Vector2 playerSpeed = new Vector2(player.GetComponent<Rigidbody>().velocity.x,
		                                  player.GetComponent<Rigidbody>().velocity.z);

		while(playerSpeed.magnitude == 0){

			wait = true;

			playerSpeed = new Vector2(player.GetComponent<Rigidbody>().velocity.x,
		                          player.GetComponent<Rigidbody>().velocity.z);	
			yield return null;
		}

		wait = false;

	}

	IEnumerator moveOnePlank (int i) {

		float targetPosY = 0.69f;

		// Halves the gap to world y 0.69 each frame and snaps once within 0.1; a 6.4 gap gets
		// there in about six frames.
		while(planks[i].position.y < targetPosY - 0.1f){

			planks[i].position = Vector3.Lerp(planks[i].position, new Vector3(planks[i].position.x,
			                                                                  targetPosY,
			                                                                  planks[i].position.z), 0.5f);

			yield return null;
		}

		planks[i].position = new Vector3(planks[i].position.x,
		                                 targetPosY,
		                                 planks[i].position.z);

		// Only five planks play a sound, and an index past the plank count is simply never
		// reached.
		if(i == 0 || 
		   i == 11 || 
		   i == 23 || 
		   i == 35 || 
		   i == 47){
			planks[i].GetChild(0).gameObject.GetComponent<AudioSource>().Play();
		}
	}
}
