/*
 * Twinkling sprite particle. It uses one of the first three sprites, a random scale from 0.2 to
 * 0.5, and a blink period of 1 to 2 seconds, with its alpha rising and falling over that period.
 * It moves to a random spot in front of the main camera 0.5 seconds after starting, and again
 * whenever it goes off screen.
 */
using UnityEngine;

public class shiningParticle_script : MonoBehaviour
{

    Renderer r;

    float duration;
    public Sprite[] sprites;

    void Start()
    {
        r = GetComponent<Renderer>();
        // Random.Range(0, 3) yields 0, 1 or 2, so sprites needs at least three entries.
        GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, 3)];

        float s = Random.Range(0.2f, 0.5f);
        duration = Random.Range(1.0f, 2.0f);
        transform.localScale *= s;
        Invoke("replaceOnScreen", 0.5f);
    }

    void FixedUpdate()
    {
        // Example: with duration 1.5 and time 2, PingPong returns 1.0, so alpha is 0.667.
        float t = Mathf.PingPong(Time.time, duration) / duration;
        Color c = r.material.color;
        c.a = t;
        r.material.color = c;
    }

    void OnBecameInvisible()
    {
        replaceOnScreen();
    }

    void replaceOnScreen()
    {
        Vector3 pos = transform.position;
        if (Camera.main == null)
        {
            return;
        }

        // Spreads the sprite from 6 units behind the camera to 120 ahead in z, and up to 45 units
        // to either side in x; y is kept.
        pos.z = Random.Range(Camera.main.transform.position.z - 6.0f, Camera.main.transform.position.z + 120.0f);
        pos.x = Random.Range(Camera.main.transform.position.x - 45.0f, Camera.main.transform.position.x + 45.0f);
        transform.position = pos;
    }

}
