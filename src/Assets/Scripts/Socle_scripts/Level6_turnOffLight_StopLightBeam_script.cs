/*
 * Dims the light beam's child point light as the player nears this object, measuring distance on
 * the horizontal XZ plane only. Start records the player's starting distance, and each frame that
 * distance, less 50, is remapped to an intensity between 1 and 5. Once the player is within 50
 * units, the beam is set to follow its target again, its light is reset to 1 and told to switch
 * off, and this component removes itself so the handoff happens once.
 */
using UnityEngine;

public class Level6_turnOffLight_StopLightBeam_script : MonoBehaviour
{
    GameObject lightBeam;
    Light pointLight;

    /// <summary>
    /// Upper end of the input range for Map; fixed in Start.
    /// </summary>
    float startDist;

    // Use this for initialization
    void Start()
    {
        lightBeam = GameObject.Find("lightBeam");
        pointLight = lightBeam.transform.GetChild(0).GetComponent<Light>();

        startDist = Vector2.Distance(new Vector2(sceneData.playerPos.x, sceneData.playerPos.z), new Vector2(transform.position.x, transform.position.z));
    }

    // Update is called once per frame
    void Update()
    {
        setLightIntensity();
    }

    void setLightIntensity()
    {
        float playerDist = Vector2.Distance(new Vector2(sceneData.playerPos.x, sceneData.playerPos.z), new Vector2(transform.position.x, transform.position.z));
        // Closer means dimmer. Example: startDist 150 and playerDist 125 give value 75, so
        // intensity is 4 * (75 / 150) + 1 = 3.
        float intensity = Map(1.0f, 5.0f, 0.0f, startDist, playerDist-50.0f);
        pointLight.intensity = intensity;

        if (playerDist < 50.0f)
        {
            lightBeam.GetComponent<moveLight_script>().followingTarget = true;
            moveLight_script.startIntensity = 1;
            pointLight.intensity = 1;
            lightBeam.SendMessage("turnOffParticleSystemAndLightBeam");

            // Only this component is destroyed; the object stays.
            Destroy(GetComponent<Level6_turnOffLight_StopLightBeam_script>());
        }
    }

    /// <summary>
    /// Clamped linear remap: values at or below from2 return from, values at or above to2 return
    /// to, and anything between is interpolated.
    /// </summary>
    float Map(float from, float to, float from2, float to2, float value)
    {
        if (value <= from2)
        {
            return from;
        }
        else if (value >= to2)
        {
            return to;
        }
        else
        {
            return (to - from) * ((value - from2) / (to2 - from2)) + from;
        }
    }
}
