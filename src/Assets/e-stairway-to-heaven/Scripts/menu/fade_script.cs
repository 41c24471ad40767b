using UnityEngine;
using System.Collections;
using SceneManagement = UnityEngine.SceneManagement;

/* [DESCRIPTION]
* 
* This script is used on loadingFade and on the white sprite of the Main Camera.
* It shows one of its sprites and fades its alpha toward a target, at a given speed :
* - a scene starts with the sprite opaque, it fades from black,
* - loading a level fades to opaque first, then loads it,
* - at the end of a level the screen fades to white.
*/

public class fade_script : MonoBehaviour {

    public Sprite[] sprites; // the sprites it can show, by name
    private SpriteRenderer spriteRenderer;
    private float targetAlpha; // from 0 to 255
    private float speed = 1f;

    private void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update() {
        Color c = spriteRenderer.color;
        c.a = Mathf.MoveTowards(c.a, targetAlpha / 255f, speed * Time.deltaTime);
        spriteRenderer.color = c;
    }

    private void setSpriteTo(string spriteName) {
        for (int i = 0; i < sprites.Length; i++) {
            if (sprites[i].name == spriteName) {
                spriteRenderer.sprite = sprites[i];
            }
        }
    }

    private void fadeTo(float alpha) {
        targetAlpha = alpha;
    }

    private void setSpeed(float f) {
        speed = f;
    }

    // fade to opaque, then load the level
    private void loadLevel(int i) {
        StartCoroutine(fadeAndLoad(i));
    }

    private IEnumerator fadeAndLoad(int i) {
        fadeTo(255f);
        while (spriteRenderer.color.a < 1f) {
            yield return null;
        }
        SceneManagement.SceneManager.LoadScene(i);
    }
}
