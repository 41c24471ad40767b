/*
 * Keeps its child birds hidden until a trigger fires, then activates all of them. In the scene at
 * build index 5, the trigger is the current camera target being the object named "Socle
 * CameraTargettable (13)". In every other scene, the trigger is the light beam's moveLight_script
 * index matching this sender's index. The sender destroys itself once it has no children left.
 */
using UnityEngine;

public class birdSender_script : MonoBehaviour
{
    private GameObject lightBeam;
    public int index;

    void Start()
    {
        lightBeam = GameObject.Find("lightBeam");

        // All children start inactive.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

    }

    void FixedUpdate()
    {
        // The destroy is deferred to the end of the frame, so the rest of this step still runs,
        // with no children to loop over.
        if (transform.childCount == 0)
        {
            Destroy(gameObject);
        }


        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().buildIndex == 5)
        {
            if (sceneData.currentCameraTarget != null)
            {
                if (sceneData.currentCameraTarget.name == "Socle CameraTargettable (13)")
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
        } else
        {
            int lightBeamIndex = lightBeam.GetComponent<moveLight_script>().index;
            if (index == lightBeamIndex)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }

    }

}
