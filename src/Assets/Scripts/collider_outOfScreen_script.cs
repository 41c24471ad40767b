using UnityEngine;

/* DESCRIPTION
 * 
 * This script is used to make an element invisible when not rendered by the camera, making the collider useless then, and very easily seen in the scene.
 * With the layer property of objects rendered, and their collider feature, we set back one time the layer of the editor collider feature 
 * (layer invisible to the cameraTargeteable layermask). 
 */

public class collider_outOfScreen_script : MonoBehaviour {

    private const int editorLayer = 16;

    private int startLayer;
    private int timer;

    void Start() {
        startLayer = gameObject.layer;
        gameObject.layer = editorLayer;
    }

    // Update is called once per frame
    void Update() {

    }

    // onTrigger colliders have the same limits with the colliders of the material they're on
    // but when the material is disabled (not rendered), so are the renderer, the mesh, and the colliders
    // The script on this element won't react, so there is no material change, so no warning on it.


    // The only bad side of this is if the element isn't rendered, and you cannot remember on what element you have to add a new animation (see win condition script/ victory cube/ glassy cube part)
    // BUT as its collider starts to display on the element, 
    // 2 solutions
    // Drag and drop by one of its child (same collider displayed, but accessible for edit)
    // Click the uncheck/check op--> change the layer of this colliders from Editor to the cameraTargeteable Mask layer.
    void OnTriggerEnter(Collider c) {
        if (c.gameObject.name == "Main Camera") {
            gameObject.layer = startLayer;
        }
    }

    void OnTriggerStay(Collider c) {
        if (c.gameObject.name == "Main Camera") {
            gameObject.layer = startLayer;
        }
    }

    void OnTriggerExit(Collider c) {
        if (c.gameObject.name == "Main Camera") {
            gameObject.layer = editorLayer;
        }
    }
}
