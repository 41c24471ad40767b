/*
 * Each physics step, while this object is on layer 14, checks whether the player is within 10
 * units on the XZ plane. The first time that happens, it toggles the light beam's followingTarget
 * flag and removes itself. If the beam was following, it stops following, is sent to the waypoint
 * numbered by the parent's name, and becomes the main camera's target; otherwise it simply resumes
 * following.
 */
using UnityEngine;

public class socle_followingTargetSwitch : MonoBehaviour {

    GameObject lightBeam;
    // Use this for initialization
    void Start()
    {
        lightBeam = GameObject.Find("lightBeam");
    }

    void FixedUpdate()
    {

        // On any other layer, nothing in this step runs.
        if (gameObject.layer == 14)
        {
            Vector2 playerPos = new Vector2(sceneData.playerPos.x, sceneData.playerPos.z);
            Vector2 thisObjPos = new Vector2(transform.position.x, transform.position.z);
            float d = Vector2.Distance(playerPos, thisObjPos);

            if (d < 10.0f)
            {
                if (lightBeam.GetComponent<moveLight_script>().followingTarget)
                {
                    lightBeam.GetComponent<moveLight_script>().followingTarget = false;
                    // The parent's name must be a plain integer such as "3"; otherwise int.Parse
                    // throws.
                    int index = int.Parse(transform.parent.gameObject.name);
                    lightBeam.SendMessage("goTo", index);
                    Camera.main.GetComponent<cameraFollow_script>().setTarget(lightBeam.transform);
                    Destroy(gameObject.GetComponent<socle_followingTargetSwitch>());
                }
                else
                {
                    lightBeam.GetComponent<moveLight_script>().followingTarget = true;
                    Destroy(gameObject.GetComponent<socle_followingTargetSwitch>());
                }


            }
        }
    }
}
