/*
 * Flies the bird backward along its local Z axis at a random speed of 5 to 8 units per second. Its
 * random scale is 0.9 to 1.5, and its wing animation speed is tied to that flight speed. up sets a
 * target one unit above the current height. move eases toward that target until within 0.3, then
 * eases back to the starting height.
 */
using UnityEngine;

public class bird_script : MonoBehaviour
{
    float targetPosY;
    float startPosY;
    bool goingUp;
    float speed;

    void Start()
    {
        targetPosY = transform.position.y;
        startPosY = transform.position.y;
        goingUp = false;
        transform.localScale = transform.localScale * Random.Range(0.9f, 1.5f);

        speed = Random.Range(5.0f, 8.0f);
        // Animation speed scales with flight speed: a speed of 6 gives between 0.54 and 0.72.
        GetComponent<Animator>().speed = (speed * Random.Range(0.09f, 0.12f));
    }

    void FixedUpdate()
    {
        move();
    }

    void move()
    {
        transform.Translate(Vector3.back * Time.deltaTime * speed);

        if (goingUp)
        {
            float y = transform.position.y;
            // Lerp with t equal to the step time closes that fraction of the remaining gap each
            // step; at a 0.02 step, that is 2% per step.
            y = Mathf.Lerp(y, targetPosY, Time.deltaTime * 1);
            transform.position = new Vector3(transform.position.x, y, transform.position.z);
            if (Mathf.Abs(y - targetPosY) < 0.3f)
            {
                goingUp = false;
            }
        }
        else
        {
            float y = transform.position.y;
            y = Mathf.Lerp(y, startPosY, Time.deltaTime * 1);
            transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }
    }

    void up()
    {
        // The target is relative to the current height, not to startPosY.
        targetPosY = (transform.position.y + 1.0f);
        goingUp = true;
    }

}
