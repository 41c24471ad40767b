/*
 * Sword pickup. If the light beam is not yet following its target, Start sinks the socle to y
 * -5.95; otherwise the sword removes itself. Each physics step it bobs between heights 0 and 3.
 * When the player touches it, the player gets the sword and loses the bow, the sword hides, and
 * its first three children appear. On the next step it sends activate to the socle and destroys
 * itself. Whenever currentIndexPath is 3, the beam is forced to follow.
 */
using UnityEngine;

public class sword_obtainable : MonoBehaviour
{

    bool triggered;

    public GameObject socle;
    GameObject lightBeam;
    // Use this for initialization
    void Start()
    {
        lightBeam = GameObject.Find("lightBeam");
        // if sword not already given
        if (!lightBeam.GetComponent<moveLight_script>().followingTarget)
        {
            socle.transform.position = new Vector3(socle.transform.position.x, -5.95f, socle.transform.position.z);
            triggered = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {

        if (sceneData.currentIndexPath == 3)
        {
            lightBeam.GetComponent<moveLight_script>().followingTarget = true;
        }

        // Sets an absolute height between 0 and 3, replacing the original y.
        transform.position = new Vector3(transform.position.x, Mathf.PingPong(Time.time, 3.0f), transform.position.z);

        if (triggered)
        {
            // If the socle carries turnOnCameraTargettableSocle, activate raises it from the -5.95
            // set in Start.
            socle.SendMessage("activate");
            Destroy(this.gameObject);
        }

    }

    void OnTriggerEnter(Collider coll)
    {
        trigger(coll);
    }

    /// <summary>
    /// Both enter and stay call this, and the triggered flag keeps it to one pickup. The collider's
    /// object must be named exactly "Player".
    /// </summary>
    void trigger(Collider coll)
    {
        if (coll.gameObject.name == "Player")
        {
            if (!triggered)
            {
                coll.gameObject.GetComponent<player_move_script>().hasSword = true;
                coll.gameObject.SendMessage("ActivateSword");
                coll.gameObject.GetComponent<player_move_script>().hasBow = false;
                gameObject.GetComponent<Renderer>().enabled = false;
                // GetChild throws if fewer than three children exist.
                for (int i = 0; i < 3; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
                triggered = true;
            }
        }
    }

    void OnTriggerStay(Collider coll)
    {
        trigger(coll);
    }

}
