/*
 * A water source that, once linked, periodically sends a ship carrying waterAmount to its output.
 * Its parent must hold the PlantManager. It can be selected only to start a link.
 */
using System.Collections.Generic;
using UnityEngine;

public class Water : MonoBehaviour
{
    private PlantManager pm;

    public GameObject outline;

    private List<GameObject> outputs;
    public float waterRate;
    public int waterAmount;

    public GameObject shipPrefab;

    // Start is called before the first frame update
    void Start()
    {
        pm = transform.parent.GetComponent<PlantManager>();
        outputs = new List<GameObject>();

        // The first send comes after waterRate seconds, then one every waterRate seconds. While
        // there are no outputs, nothing spawns.
        InvokeRepeating("SendWater", waterRate, waterRate);
    }

    private void SendWater()
    {
        foreach (var output in outputs)
        {
            GameObject go = Instantiate(shipPrefab, transform.position, Quaternion.identity);
            // Ship scale follows the amount, so 50 water gives a scale of 0.5.
            go.transform.localScale = new Vector3(waterAmount / 100.0f, waterAmount / 100.0f, waterAmount / 100.0f);

            go.GetComponent<Ship>().target = output;
            go.GetComponent<Ship>().waterAmount = waterAmount;
        }
    }

    public void Select()
    {
        outline.SetActive(true);
    }

    public void Deselect()
    {
        outline.SetActive(false);
    }

    void OnMouseOver()
    {
        // Once linked, the source ignores clicks, so clicking can give it one output at most.
        if (Input.GetMouseButtonDown(0) && outputs.Count < 1)
        {
            pm.ObjectClicked(gameObject);
        }
    }

    public void AddOutput(GameObject go)
    {
        outputs.Add(go);
    }


}
