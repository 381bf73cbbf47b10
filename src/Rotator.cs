/*
 * Spins the object around its local x axis at 15 degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{

    void Update()
    {
        transform.Rotate(new Vector3(15, 0, 0) * Time.deltaTime);
    }
}
