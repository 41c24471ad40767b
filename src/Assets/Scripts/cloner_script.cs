/*
 * Runs in the editor as well as in play mode. Each update it lines up every child along the chosen
 * axis, using a spacing equal to this object's renderer bounds on that axis minus minusOffSet.
 * Child i is placed i + 1 steps from this object. Example: bounds x of 4 and minusOffSet of 0.5
 * put children at +3.5, +7 and +10.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class cloner_script : MonoBehaviour
{
    public enum Axis {x, y, z};
    public Axis axis;
    public float minusOffSet;

    float offSet;

    int childCount;

    void Start()
    {
        
    }

    void Update()
    {
        placeClones();
    }

    void placeClones()
    {
        childCount = transform.childCount;
        Renderer r = GetComponent<Renderer>();
        // Renderer.bounds is a world-space box, so rotation and scale of this object change the
        // spacing.
        Vector3 size = r.bounds.size;

        if (axis == Axis.x)
        {
            offSet = size.x;
        }
        else if (axis == Axis.y)
        {
            offSet = size.y;
        }
        else if (axis == Axis.z)
        {
            offSet = size.z;
        }

        // A positive minusOffSet pulls clones closer together, so they can overlap.
        offSet -= minusOffSet;

        for (int i = 0; i < childCount; i++)
        {
            transform.GetChild(i).transform.position = transform.position;
            Vector3 posVector = transform.position;

            int n = i + 1;

            if (axis == Axis.x)
            {
                posVector.x += (offSet * n);
            }
            else if (axis == Axis.y)
            {
                posVector.y += (offSet * n);
            }
            else if (axis == Axis.z)
            {
                posVector.z += (offSet * n);
            }

            transform.GetChild(i).transform.position = posVector;

        }
        



    }


}
