/*
 * Models a plant whose point total picks which growth-stage model is shown. The total shrinks over
 * time and grows when water ships reach the plant. Start schedules repeating Decay and Tick calls.
 * Decay removes points unless a recent stage change has set buffer. An arriving ship adds its
 * water through AddPoints, and SendWater then sends new ships toward each output, scaled by the
 * stage multiplier. Tick pays the manager a point while the plant is at the top stage. Links are
 * set by PlantManager, and clicks are reported to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Plant : MonoBehaviour
{
    private PlantManager pm;

    private GameObject input;
    private List<GameObject> outputs;

    public GameObject outline;
    public GameObject root;

    public GameObject evo00;
    public GameObject evo01;
    public GameObject evo02;
    public GameObject dieing;
    public GameObject dead;

    public float evo00multiplier;
    public float evo01multiplier;
    public float evo02multiplier;

    public int limit01;
    public int limit02;
    public int limitdieing;
    public int limitdead;

    /// <summary>
    /// This is the running point total. It starts at 0, is changed only through AddPoints, and is
    /// compared against the limit fields to pick a stage.
    /// </summary>
    private int totalpoints;

    public GameObject shipPrefab;
    public int decayRate;
    public int tickRate;

    public bool isDead;
    /// <summary>
    /// This holds the seconds left during which Decay does nothing. AddPoints sets it to 40
    /// whenever the total lands in one of the three growth stages, and Update counts it down.
    /// </summary>
    private float buffer;

    public GameObject animator;

    // Start is called before the first frame update
    void Start()
    {
        isDead = false;
        // The plant must be a child of the object that holds PlantManager.
        pm = transform.parent.GetComponent<PlantManager>();
        outputs = new List<GameObject>();
        // InvokeRepeating takes seconds, so decayRate and tickRate are intervals, and each first
        // call comes one interval after Start.
        InvokeRepeating("Decay", decayRate, decayRate);
        InvokeRepeating("Tick", tickRate, tickRate);

    }

    // Update is called once per frame
    void Update()
    {
        if(buffer > 0)
        {
            buffer -= Time.deltaTime;
        }
    }


    public void AddPoints(int points)
    {
        // Once isDead is set, no further points are taken, so death is permanent. While alive, the
        // new total shows exactly one model. For example, with limit01 = 50 and limit02 = 100, a
        // total of 60 shows evo01 and restarts the 40-second decay pause.
        if (!isDead)
        {
            totalpoints += points;
            if (totalpoints < limitdead)
            {
                isDead = true;

                dead.SetActive(true);
                dieing.SetActive(false);
                evo00.SetActive(false);
                evo01.SetActive(false);
                evo02.SetActive(false);
            }
            else if (totalpoints < limitdieing && totalpoints >= limitdead)
            {
                // The dying stage does not set buffer, so decay keeps running.
                dead.SetActive(false);
                dieing.SetActive(true);
                evo00.SetActive(false);
                evo01.SetActive(false);
                evo02.SetActive(false);
            }
            else if (totalpoints < limit01 && totalpoints >= 0)
            {
                buffer = 40;
                dead.SetActive(false);
                dieing.SetActive(false);
                evo00.SetActive(true);
                evo01.SetActive(false);
                evo02.SetActive(false);

            }
            else if (totalpoints >= limit01 && totalpoints < limit02)
            {
                buffer = 40;
                dead.SetActive(false);
                dieing.SetActive(false);
                evo00.SetActive(false);
                evo01.SetActive(true);
                evo02.SetActive(false);
            }
            else if (totalpoints >= limit02)
            {
                buffer = 40;
                dead.SetActive(false);
                dieing.SetActive(false);
                evo00.SetActive(false);
                evo01.SetActive(false);
                evo02.SetActive(true);
            }

        }
    }

    public void Tick()
    {
        // Only a plant at the top stage earns points, one per tick, and it starts the animator
        // through SendMessage.
        if(totalpoints >= limit02)
        {
            pm.AddPoints(1);
            animator.SendMessage("StartAnimation");
        }
    }

    public void Decay()
    {
        if(buffer <= 0)
        {
            // With multiplier 0.8, the loss is round(100 - 80) = 20 points. A multiplier above 1
            // makes value negative, so decay then adds points.
            int value = Mathf.RoundToInt(100 - (100 * GetMultiplier()));
            AddPoints(-1 * value);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.GetComponent<Ship>())
        {
            // Only ships aimed at this plant count, so ships passing through on the way to another
            // target are ignored.
            if ((other.gameObject.GetComponent<Ship>().target.GetInstanceID() == gameObject.GetInstanceID()) && other.gameObject.GetComponent<Ship>().target != null)
            {
                AddPoints(other.gameObject.GetComponent<Ship>().waterAmount);

                SendWater(other.gameObject.GetComponent<Ship>().waterAmount);
            }            
        }
    }

    private void SendWater(int originalAmount)
    {
        // AddPoints has already run, so the multiplier reflects the stage after this water
        // arrived. For example, 50 water at 0.8 sends ships of 40, scaled to 0.4. With no outputs,
        // nothing is sent.
        int amount = Mathf.RoundToInt(originalAmount * GetMultiplier());

        foreach (var output in outputs)
        {
            GameObject go = Instantiate(shipPrefab, GetComponent<Collider>().bounds.center, Quaternion.identity);
            go.transform.localScale = new Vector3(amount / 100.0f, amount / 100.0f, amount / 100.0f);

            go.GetComponent<Ship>().target = output;
            go.GetComponent<Ship>().waterAmount = amount;
        }
    }

    private float GetMultiplier()
    {
        // A dead plant passes water on unchanged. Any living total below limit01, including dying
        // totals, uses evo00multiplier.
        if (isDead)
        {
            return 1;
        }
        else if (totalpoints >= limit01 && totalpoints < limit02)
        {
            return evo01multiplier;
        }
        else if (totalpoints >= limit02)
        {
            return evo02multiplier;
        }

        return evo00multiplier;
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
        // Dead plants can't be selected or linked by clicking.
        if(Input.GetMouseButtonDown(0) && !isDead)
        {
            pm.ObjectClicked(gameObject);
        }
    }

    /// <summary>
    /// A plant accepts one incoming link, and PlantManager checks this before calling SetInput.
    /// </summary>
    public bool HasInput()
    {
        if(input == null)
        {
            return false;
        }

        return true;
    }

    public void SetInput(GameObject go)
    {
        input = go;
    }

    /// <summary>
    /// PlantManager calls this through SendMessage, and duplicates are not checked here.
    /// </summary>
    public void AddOutput(GameObject go)
    {
        outputs.Add(go);
    }

}
