/*
 * Makes a resting butterfly take flight when the player comes within 15 units. Until it is
 * triggered, checkDistance runs each physics step. On triggering, the butterfly turns away from
 * the player along X, plays a random clip, switches to its flying animation and stores the frame
 * count. From then on it climbs forward at a random speed with sideways jitter. It is destroyed
 * after 150 frames, or as soon as its renderer leaves every camera's view.
 */
using UnityEngine;

public class butterfly_script : MonoBehaviour {

    Transform p;
    Animator a;
    bool isTriggered;

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so any element from 0 to Length -
    /// 1 can be picked.
    /// </summary>
    public AudioClip[] audioClips = new AudioClip[10];
    AudioSource audioSource;

    int timer;
    float speed;
	// Use this for initialization
	void Start () {
        p = GameObject.Find("Player").transform;
        a = transform.GetChild(0).GetComponent<Animator>();

        speed = Random.Range(25.0f, 35.0f);
        float k = Random.Range(0.8f, 1.0f);
        transform.localScale *= k;

        a.speed = Random.Range(0.5f, 1.2f);

        audioSource = GetComponent<AudioSource>();

    }
	
	void FixedUpdate () {

        checkDistance();
        if (isTriggered)
        {
            // The direction is local, so at speed 30 the butterfly moves 30 units per second
            // forward and 15 units per second up along its own axes.
            transform.Translate(new Vector3(0.0f, 0.5f, 1.0f) * Time.deltaTime * speed);
            Vector3 pos = transform.position;
            // Adds a world-Z wobble of up to one unit per step.
            pos.z += Random.Range(-1.0f, 1.0f);
            transform.position = pos;

            // when time passed destroy
            if ((Time.frameCount - timer) > 150)
            {
                Destroy(gameObject);
            }
        }
    }

    void checkDistance()
    {
        if (!isTriggered)
        {
            float d = Vector3.Distance(sceneData.playerPos, transform.position);
            if (d < 15.0f)
            {
                isTriggered = true;
                a.speed = 1;
                LookAwayFrom(p.position);
                audioSource.clip = audioClips[Random.Range(0, audioClips.Length)];
                audioSource.Play();

                timer = Time.frameCount;
                if (a != null)
                {
                    a.Play("butterly_flying");
                }

                if (transform.GetChild(0) != null)
                {
                    transform.GetChild(0).localEulerAngles = new Vector3(50.0f, 0, 0);
                }
            }
        }
    }


    /// <summary>
    /// Copies its own y and z into the point, so only x differs, then mirrors the point through its
    /// own position. Example: own x of 10 and player x of 4 give a look target at x 16, so the
    /// butterfly always faces along plus or minus X.
    /// </summary>
    void LookAwayFrom(Vector3 point)
    {
        point.z = transform.position.z;
        point.y = transform.position.y;
        point = 2 * transform.position - point;
        transform.LookAt(point);
    }

    /// <summary>
    /// Called when no camera renders the object any longer.
    /// </summary>
    void OnBecameInvisible()
    {
        print("destroyed @ frame "+Time.frameCount);
        Destroy(gameObject);
    }

}
