using UnityEngine;

/// <summary>
/// Moves toward its target at speed units per second and is removed once it arrives.
/// </summary>
public class Ship : MonoBehaviour
{
    public GameObject target;
    public int waterAmount;
    public float speed;

    // Update is called once per frame
    void Update()
    {
        float step = speed * Time.deltaTime; // calculate distance to move
        transform.position = Vector3.MoveTowards(transform.position, target.GetComponent<Collider>().bounds.center, step);

        // MoveTowards lands exactly on the target, so this exact match works; the plant's trigger
        // has already taken the water by then.
        if(transform.position == target.GetComponent<Collider>().bounds.center)
        {
            Destroy(gameObject);
        }
    }
}
