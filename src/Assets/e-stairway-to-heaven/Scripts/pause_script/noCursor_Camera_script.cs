using UnityEngine;

/* [DESCRIPTION]
 * 
 * This script (to be attached on the camera) is used to make the computer's cursor invisible.
 */

public class noCursor_Camera_script : MonoBehaviour {

    void Start() {
        //to make the computer's cursor invisible.
        Cursor.visible = false;
    }

    void Update() {

    }
}
