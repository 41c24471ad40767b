/*
 * Shows a hint popup through the first child's Animator while the player is within 12 units
 * horizontally, using a controller sprite when joysticks are reported; releasing Y hides it
 * permanently.
 */
using UnityEngine;

public class control_info_popUp : MonoBehaviour
{

    Animator popUp_anim;

    public Sprite Controller_Sprite;
    Transform player;
    Vector3 startPos;
    bool popUp_off;

    // Use this for initialization
    void Start()
    {
        popUp_anim = transform.GetChild(0).GetComponent<Animator>();
        player = GameObject.Find("Player").transform;
        startPos = transform.position;
        if (Input.GetJoystickNames().Length > 0)
        {
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Controller_Sprite;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonUp("yButton"))
        {
            // Dismissal only works once this object has moved from its Start position.
            if (transform.position != startPos)
            {
                popUp_anim.SetBool("isTriggered", false);
                // Keeps the distance check from showing the popup again during the half-second
                // before the child and this component are destroyed.
                popUp_off = true;
                Destroy(transform.GetChild(0).gameObject, 0.5f);
                Destroy(GetComponent<control_info_popUp>(), 0.5f);
            }
        }

        if (!popUp_off)
        {
            // Height is ignored: offsets of 3 on x and 4 on z give 5, which is under 12, so the
            // popup shows.
            float d = Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(transform.position.x, transform.position.z));
            // At exactly 12 neither branch runs, so the popup keeps its current state.
            if ((d < 12.0f) && !popUp_anim.GetBool("isTriggered"))
            {
                popUp_anim.SetBool("isTriggered", true);
            }
            else if ((d > 12.0f) && popUp_anim.GetBool("isTriggered"))
            {
                popUp_anim.SetBool("isTriggered", false);
            }
        }

    }
}
