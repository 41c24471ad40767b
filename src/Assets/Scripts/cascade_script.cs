using UnityEngine;

/* DESCRIPTION
 * 
 * This script is used to move the texture of the gameobject it's on, to make a quite understandable, smooth and natural animation of a cascade.
 */

public class cascade_script : MonoBehaviour {


    private Renderer r;
    private float offSet;

    // Use this for initialization
    void Start() {
        r = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update() {
        r.material.SetTextureOffset("_MainTex", new Vector2(0, offSet));
        r.material.SetTextureOffset("_BumpMap", new Vector2(0, offSet));
        offSet -= 0.01f;
        if (offSet < -1)
            offSet = 0;
    }
}
