using UnityEngine;

/* [DESCRIPTION]
 * 
 * This script is the Main Camera's : it follows its target (the light beam, or what a sword or an arrow hit)
 * and gives it to sceneData, it shakes, punches its zoom, and plays the music and the end of level sound.
 */

public class cameraFollow_script : MonoBehaviour {

    public Transform target; // what the camera looks at
    public AudioClip endLevelSound;

    private Camera cam;
    private AudioSource audioSource; // the music
    private float quake; // how much the camera shakes, dies away
    private Vector3 shake; // the shake applied this frame
    private float zoom; // the zoom punch, eases back

    void Start() {
        cam = GetComponent<Camera>();
        audioSource = GetComponent<AudioSource>();
    }

    void Update() {
        sceneData.currentCameraTarget = target;

        // ease toward the target, framed as moveLight_script frames it : x, z - 68, at the camera's own height
        Vector3 pos = transform.position - shake;
        if (target != null) {
            pos = Vector3.Lerp(pos, new Vector3(target.position.x, pos.y, target.position.z - 68), Time.deltaTime * 3f);
        }
        shake = new Vector3(Random.Range(-quake, quake), 0, Random.Range(-quake, quake));
        quake = Mathf.MoveTowards(quake, 0, Time.deltaTime * 2f);
        transform.position = pos + shake;

        float newZoom = Mathf.MoveTowards(zoom, 0, Time.deltaTime * 2f);
        cam.orthographicSize += zoom - newZoom;
        zoom = newZoom;
    }

    public void setTarget(Transform t) {
        target = t;
    }

    void setQuake(float f) {
        quake = f;
    }

    void setIntensity(float f) {
        cam.orthographicSize -= f;
        zoom += f;
    }

    void turnSound(float f) {
        audioSource.volume = f;
    }

    void playEndLevelSound() {
        audioSource.clip = endLevelSound;
        audioSource.Play();
    }
}
