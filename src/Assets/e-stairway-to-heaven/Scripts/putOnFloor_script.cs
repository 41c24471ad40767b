using UnityEngine;

/* [DESCRIPTION]
 * 
 * This script is used to put an element directly on the floor, even with different scales and positions.
 */

[ExecuteInEditMode]
public class putOnFloor_script : MonoBehaviour {

    void Start() {

    }

    void Update() {
        //we position the element on y such as it fits in the floor value (which is 0 by default)
        transform.position = new Vector3(transform.position.x, GetComponent<Renderer>().bounds.size.y * 0.5f, transform.position.z);

    }
}
