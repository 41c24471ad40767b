/*
 * Blends this object's material between noReflectionMat and lightMat by a factor, every physics
 * step. The factor only changes while the MeshRenderer on the light beam's fifth child is enabled.
 * It rises toward 1 while the player, or that child while active, is within 4 units on the XZ
 * plane. Otherwise it falls back toward 0. While that renderer is disabled, the factor stays
 * frozen at its last value.
 */
using UnityEngine;

public class rosaceMaterialLerp_script : MonoBehaviour
{
    Renderer r;
    float lerp;
    public Material noReflectionMat;
    public Material lightMat;

    Transform playerPos;
    Transform lightBeamPos;

    bool wait;

    void Awake()
    {
        r = GetComponent<Renderer>();
        lerp = 0.0f;
        playerPos = GameObject.Find("Player").transform;
        // The beam must have at least five children.
        lightBeamPos = GameObject.Find("lightBeam").transform.GetChild(4);
    }

    void FixedUpdate()
    {
        if (!lightBeamPos.GetComponent<MeshRenderer>().enabled)
        {
            // Accessing r.material gives this renderer its own material instance, so only this
            // object changes.
            r.material.Lerp(noReflectionMat, lightMat, lerp);
        }
        else
        {
            r.material.Lerp(noReflectionMat, lightMat, lerp);

            float playerDist = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(playerPos.position.x, playerPos.position.z));
            float lightDist = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(lightBeamPos.position.x, lightBeamPos.position.z));

            // A distance of exactly 4.0 matches neither branch, and the factor stays as it is.
            if (playerDist < 4.0f)
            {
                // This approaches 1 without reaching it; at a 0.02 step, 0.5 becomes 0.51.
                if (lerp < 1.0f) { lerp = Mathf.Lerp(lerp, 1.0f, Time.deltaTime); }
            }
            else if (playerDist > 4.0f)
            {
                if ((lightDist < 4.0f) && lightBeamPos.gameObject.activeInHierarchy)
                {
                    if (lerp < 1.0f) { lerp = Mathf.Lerp(lerp, 1.0f, Time.deltaTime); }
                }
                else
                {
                    if (lerp > 0.0f)
                    {
                        // Capping at 0.4 before the faster fade makes it drop sharply. Example:
                        // 0.4 becomes 0.4 - 0.4 * 0.08 = 0.368 at a 0.02 step.
                        if (lerp > 0.5f)
                        {
                            lerp = 0.4f;
                        }

                        lerp = Mathf.Lerp(lerp, 0.0f, Time.deltaTime * 4.0f);
                    }
                }
            }
        }
    }
}
