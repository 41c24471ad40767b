using UnityEngine;

// This script is used to activate every child of a gameobject on Start
public class activeOnAwake_script : MonoBehaviour {
    // Use this for initialization
    void Start() {
        for (int i = transform.childCount, j = 0; j < i; j++) {
            transform.GetChild(j).gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
