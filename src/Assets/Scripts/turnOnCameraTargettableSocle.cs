/*
 * Drives a socle's glow and its rise. The first child's emission starts black. It fades to white
 * when a sword object enters the trigger, or when the saved X and Z for this scene's build index
 * exactly match the socle's position. Each physics step, if the light beam's XZ position differs
 * from the socle's while the glow is full, the glow fades back to black. activate plays the audio
 * and runs liftSocle, which raises the socle to y 0 with smoke and camera shakes. The second child
 * is kept at height 0.15 under the socle.
 */
using UnityEngine;
using System.Collections;

public class turnOnCameraTargettableSocle : MonoBehaviour
{

    Renderer r;
    Transform lb;
    public GameObject smoke;

    AudioSource audioSource;

    Transform stillPart;

    void Start()
    {
        r = transform.GetChild(0).GetComponent<Renderer>();
        r.material.SetColor("_EmissionColor", new Color(0, 0, 0, 0));

        lb = GameObject.Find("lightBeam").transform;

        audioSource = GetComponent<AudioSource>();

        // Keys follow the pattern level_<buildIndex>_PosX. GetFloat returns 0 for a missing key,
        // and the comparison is exact float equality.
        if (PlayerPrefs.GetFloat("level_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosX") == transform.position.x)
        {
            if (PlayerPrefs.GetFloat("level_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosZ") == transform.position.z)
            {
                StartCoroutine(fadeTo(1.0f));
            }
        }
        

        stillPart = transform.GetChild(1);
    }

    void FixedUpdate()
    {
        Vector2 v2socle = new Vector2(transform.position.x, transform.position.z);
        Vector2 v2lightbeam = new Vector2(lb.transform.position.x, lb.transform.position.z);

        if (v2socle != v2lightbeam)
        {
            // Fade-out starts only from the exact 1.0 that fadeTo writes when it finishes fading
            // in.
            if (r.material.GetColor("_EmissionColor").r == 1.0f)
            {
                StartCoroutine(fadeTo(0.0f));
            }
        }

        // Holds this part at a fixed height while the socle's own y changes.
        stillPart.position = new Vector3(transform.position.x, 0.15f, transform.position.z);
    }

    IEnumerator fadeTo(float f)
    {
        float transition = 0;

        float startColor = r.material.GetColor("_EmissionColor").r;
        // The loop runs until the value is within 0.1 of the target. From 0 to 1, step n writes
        // 0.02 * (n - 1), so it exits after writing 0.92 on the 47th frame.
        while (Mathf.Abs(r.material.GetColor("_EmissionColor").r - f) >= 0.1f)
        {
            r.material.SetColor("_EmissionColor", new Color(Mathf.Lerp(startColor,f, transition), Mathf.Lerp(startColor, f, transition), Mathf.Lerp(startColor, f, transition)));
            transition += 0.02f;
            yield return null;
        }
        // Snaps to the exact target so that the equality check in FixedUpdate can match.
        r.material.SetColor("_EmissionColor", new Color(f, f, f));

        yield break;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.name == "sword")
        {
            StartCoroutine(fadeTo(1.0f));
        }
    }

    void activate()
    {
        StartCoroutine(liftSocle());
        audioSource.Play();
    }

    IEnumerator liftSocle()
    {

        float transition = 0.0f;
        // The step grows by 0.00001 every frame, and each Lerp starts from the current y, so the
        // rise begins slowly and speeds up until y passes -0.1.
        float inc = 0.00005f;

        while (transform.position.y <= -0.1f)
        {
            float currentY = transform.position.y;
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(currentY, 0.0f, transition), transform.position.z);
            transition += inc;
            inc += 0.00001f;

            // Smoke spawns every third frame and a camera shake every thirtieth. The main camera
            // needs a setQuake receiver, or SendMessage logs an error.
            if (Time.frameCount % 3 == 0)
            {
                Instantiate(smoke, new Vector3(transform.position.x + Random.Range(-1.5f, 1.5f), 0.5f, transform.position.z - 3.1f), Quaternion.Euler(90, 0, 0));
            }

            if (Time.frameCount % 30 == 0)
            {
                Camera.main.SendMessage("setQuake", 0.5f);
            }

            yield return null;
        }

        // Snaps the last small gap so the socle ends at exactly y 0.
        transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
        yield break;
    }

}
