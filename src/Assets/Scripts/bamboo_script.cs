using UnityEngine;

/* [DESCRIPTION]
 * 
 * This script is used for the bamboo, placed at the beginning of the first level.
 * It reacts when the player hits it : trigger one time only.
 * As the player hits the bamboo, the bamboo is destroyed, and glides and falls backward.
 * Finally, it fades off and gets destroyed itself.
 */

public class bamboo_script : MonoBehaviour {

    private GameObject leavingPart, player; // the bamboo
    private bool destroyed; // make the trigger for this bamboo only once
    private Vector3 dir; // direction applied on the falling bamboo
    private Quaternion rotation;
    private float timer; // used to time the actions (like waiting to fade off the bamboo)
    private bool fade; // materialize the fading off action
    private float inc = 5f;

    void Start() {
        leavingPart = gameObject;
        player = GameObject.Find("Player");
    }

    void Update() {
        if (destroyed) {
            leavingPart.transform.position -= dir;
            if (!fade) {
                if (leavingPart.transform.eulerAngles.x > 271f) {
                    leavingPart.transform.eulerAngles = new Vector3(leavingPart.transform.eulerAngles.x - inc,
                        leavingPart.transform.eulerAngles.y, leavingPart.transform.eulerAngles.z);
                }
                else {
                    Destroy(GetComponent<Collider>());
                    Destroy(gameObject.GetComponent<collider_outOfScreen_script>());
                    fade = true;
                    timer = Time.frameCount;
                }
            }
            if (fade && Time.frameCount - timer > 4) {
                Destroy(GetComponent<bamboo_script>());
            }
            dir *= 0.9f;
        }
    }

    void OnTriggerEnter(Collider c) {
        if (c.gameObject.name == "sword") {
            // the bamboo falls at the opposite direction the player comes from (don't fall straight backward, behind this bamboo)
            float angle = Mathf.Atan2(player.transform.position.x - transform.position.x, player.transform.position.z - transform.position.z);
            dir.x = Mathf.Sin(angle);
            dir.z = Mathf.Cos(angle);
            dir.y = 0.038333334f;
            GetComponent<Collider>().enabled = false;
            transform.LookAt(player.transform);
            Vector3 rotTowardsPlayer = transform.eulerAngles;
            rotTowardsPlayer.x = 359;
            transform.eulerAngles = rotTowardsPlayer;
            destroyed = true;

            // detach bamboo
            transform.parent = null;
        }
    }
}
