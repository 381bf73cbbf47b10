/*
 * Draws a line between two linked objects and answers whether a given pair, or a single object,
 * belongs to that link.
 */
using UnityEngine;

public class Connection : MonoBehaviour
{
    public GameObject objA;
    public GameObject objB;

    private LineRenderer line;

    private void Start()
    {
        line = GetComponent<LineRenderer>();
    }

    private void Update()
    {
        // Both endpoints are reset every frame to each collider's bounds center, so the line
        // follows the objects if they move.
        line.SetPosition(0, objA.GetComponent<Collider>().bounds.center);
        line.SetPosition(1, objB.GetComponent<Collider>().bounds.center);
    }

    /// <summary>
    /// The match ignores order: the pair (A, B) matches a link stored as (objA, objB) or as (objB,
    /// objA).
    /// </summary>
    public bool isEqualConnection(GameObject A, GameObject B)
    {
        if(A.GetInstanceID() == objA.GetInstanceID())
        {
            if(B.GetInstanceID() == objB.GetInstanceID())
            {
                return true;
            }
        } else if (A.GetInstanceID() == objB.GetInstanceID())
        {
            if(B.GetInstanceID() == objA.GetInstanceID())
            {
                return true;
            }
        }
        
        return false;
    }

    public bool containsThis(GameObject go)
    {
        if(objA.GetInstanceID() == go.GetInstanceID() || objB.GetInstanceID() == go.GetInstanceID())
        {
            return true;
        }

        return false;
    }
}
