using UnityEngine;

/* [DESCRIPTION]
 * 
 * This script is used to make the buttons displayed on the ground used to move the doors to be opened.
 * When the player's stepping on a button, 
 * - this button will push off a little bit more, for a given amount of time,
 * - the doors, linked to the button will be unlocked and will start to open.
 * 
 */
public class button_script : MonoBehaviour {

    // speed variables

    public float timerLimit; // the duration of the push of the button

    // logic variables

    private bool isTriggered; // the button is pushed
    private bool isStepped; // something stands on the button
    private float timer; // to count the duration of the push

    private Vector3 startPos, triggeredPos; // position of the button when it's not triggered and when it is

    // make the depth of the button, and the line following around it glowing too
    private Renderer line_renderer;
    public Material mat, white;

    // reference to the animation of the door linked to this button
    private Animator[] door;

    private AudioSource audioSource;

    // see if it's the right index of level to trigger the animation

    public int index;
    private int levelIndex;

    // special sequence to initialize first button only

    private bool surpriseFlag;

    // Use this for initialization
    void Start() {
        startPos = this.transform.position;
        triggeredPos = new Vector3(this.transform.position.x, this.transform.position.y - 0.3f, this.transform.position.z);
        line_renderer = transform.GetChild(0).GetComponent<Renderer>();
        line_renderer.material.Lerp(mat, white, 0);
        if (transform.parent.childCount == 3) {
            door = new Animator[1];
            door[0] = transform.parent.GetChild(0).GetComponent<Animator>();
        }
        else {
            door = new Animator[2];
            door[0] = transform.parent.GetChild(0).GetComponent<Animator>();
            door[1] = transform.parent.GetChild(1).GetComponent<Animator>();
        }
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update() {
        // camera event: stay one level opened all level
        if (timerLimit == 0) {
            return;
        }

        if (isStepped) {
            // the timer keeps up until the player has put down the cube on the button
            timer = Time.fixedTime;
            return;
        }

        if (index == levelIndex && index != 0) {
            stayOpen();
        }

        // synchronize the level indexes
        levelIndex = GameObject.Find("lightBeam").GetComponent<moveLight_script>().index;

        if (isTriggered) {
            float value = Time.fixedTime - timer;
            value = Map(0, 1, 0, timerLimit, value);
            transform.position = Vector3.Lerp(triggeredPos, startPos, value);
            line_renderer.material.Lerp(white, mat, value);
            if (Time.fixedTime - timer > timerLimit) {
                transform.position = startPos;
                isTriggered = false;
                for (int i = 0; i < door.Length; i++) {
                    door[i].SetBool("isTriggered", false);
                }
            }
        }
    }

    //Is player or block getting away from the plate
    void OnTriggerExit(Collider coll) {
        isStepped = false;
    }

    void OnTriggerEnter(Collider coll) {
        if (!isTriggered) {
            // if it's the first button, trigger the camera event to have a look at the first door opening gui/source/Main Camera/player_events On start player on first button)
            if (gameObject.name == "firstButton" && !surpriseFlag) {
                // player look at first door
                coll.GetComponent<player_move_script>().lookAtTarget = door[0].transform.position;

                // play animation
                Animator anim = coll.transform.GetChild(0).GetComponent<Animator>();
                anim.SetFloat("eventIndex", 0);
                anim.Play("player_events");
                surpriseFlag = true;
            }
            audioSource.Play();

            isTriggered = true;
            timer = Time.fixedTime;
            transform.position = triggeredPos;
            line_renderer.material.Lerp(mat, white, 1);
            for (int i = 0; i < door.Length; i++) {
                door[i].SetBool("isTriggered", true);
            }
        }
    }

    // Is player or block moving on the plate
    void OnTriggerStay(Collider coll) {
        isStepped = true;
    }

    // cartography method, same as in Processing, just to have some visual help when defining speed of animation
    // For example if you have from = -2, to = 2, from2 = -4, to2 = 4, value = 2
    // then this method returns 1
    // -2, 2 is lerping from -2 to 2, -4, 4 the ranges are between -4 and 4, value is the actual value of the animation
    // the pattern goes form - to and -from2 to to2. return is the current position according to these values.
    // we are mapping the range of 4 and 4 to be existing between -2 and 2, positively only.
    float Map(float from, float to, float from2, float to2, float value) {
        if (value <= from2) {
            return from;
        }
        else if (value >= to2) {
            return to;
        }
        else {
            return (to - from) * ((value - from2) / (to2 - from2)) + from;
        }
    }

    // this stays opened
    void stayOpen() {

        timerLimit = 0;
        audioSource.Play();

        isTriggered = true;
        timer = Time.fixedTime;
        transform.position = triggeredPos;
        line_renderer.material.Lerp(mat, white, 1);
        for (int i = 0; i < door.Length; i++) {
            door[i].SetBool("isTriggered", true);
        }
    }
}
