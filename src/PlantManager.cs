/*
 * Coordinates selection, linking and scoring for the scene. A first click selects a plant or water
 * source. A second click on a different plant tries to link the two for 20 points. After a link,
 * the target becomes the new selection, so chains can be built click by click. A background click
 * clears the selection. Plants report points through AddPoints, which raises both the spendable
 * total and the earned total. The earned total unlocks more plants and finally schedules EndGame,
 * which counts living and dead plants for the end screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlantManager : MonoBehaviour
{
    //Connection Handler
    private List<GameObject> connections;
    public GameObject connectionprefab;
    /// <summary>
    /// tempObject is the selected object, and objectSaved is true exactly while it is set.
    /// </summary>
    private GameObject tempObject;
    private bool objectSaved;

    /// <summary>
    /// Link costs are never subtracted here, so this tracks points earned overall and drives
    /// SpawnPlants.
    /// </summary>
    private int earnedpoints;
    /// <summary>
    /// These are the spendable points shown in pointsText, and the starting value comes from the
    /// inspector.
    /// </summary>
    public int totalpoints;

    public GameObject pointsText;

    public Plant[] allplants;

    public GameObject endgametext1;
    public GameObject endgametext2;

    public GameObject endscreen;

    public GameObject lettuce0;
    public GameObject bigplant2;
    public GameObject fern1;
    public GameObject lettuce1;
    public GameObject water1;
    public GameObject bigplant3;
    public GameObject fern2;
    public GameObject lettuce2;
    public GameObject lettuce3;
    public GameObject bigplant4;
    public GameObject lettuce4;
    public GameObject fern3;
    public GameObject fern4;
    public GameObject water2;

    // Start is called before the first frame update
    void Start()
    {
        connections = new List<GameObject>();
        // The inspector's starting total is shown right away.
        UpdatePointsText();
        earnedpoints = 0;
    }

    public void BGClicked()
    {
        if (objectSaved)
        {
            tempObject.SendMessage("Deselect");
            objectSaved = false;
            tempObject = null;

        }

    }

    public void ObjectClicked(GameObject clickedObject)
    {
        if (!objectSaved)
        {
            //save object
            tempObject = clickedObject;
            objectSaved = true;
            tempObject.SendMessage("Select");
        }
        else
        {
            // A water source may only start a link, never receive one. The selection stays as it
            // is.
            if (clickedObject.GetComponent<Water>())
            {
                Debug.Log("tried water as second obj");
                return;
            }
            TryMakeConnection(tempObject, clickedObject);
        }
    }

    private bool TryMakeConnection(GameObject goA, GameObject goB)
    {
        // A link needs at least 20 points, two different objects, no link between them in either
        // direction, and a target plant with no input yet. If any check fails, nothing changes and
        // the selection stays.
        if (totalpoints >= 20)
        {
            if (goB.GetInstanceID() != goA.GetInstanceID() && (!connectionExists(goA, goB)))
            {
                if(!goB.GetComponentInParent<Plant>().HasInput())
                {

                    goB.GetComponentInParent<Plant>().SetInput(goA);
                    // SendMessage reaches AddOutput whether the source is a Plant or a Water.
                    goA.SendMessage("AddOutput", goB);

                    GameObject go = Instantiate(connectionprefab);
                    go.GetComponent<Connection>().objA = goA;
                    go.GetComponent<Connection>().objB = goB;

                    connections.Add(go);

                    goA.SendMessage("Deselect");
                    // The target stays selected so the next click can extend the chain from it.
                    tempObject = goB;
                    goB.SendMessage("Select");
                    totalpoints -= 20;
                    UpdatePointsText();
                }
                
            }

        }

        return false;
    }

    private bool connectionExists(GameObject plantA, GameObject plantB)
    {
        // Linear scan over every link, using Connection's order-insensitive match.
        foreach(GameObject go in connections)
        {
            if(go.GetComponent<Connection>().isEqualConnection(plantA, plantB))
            {
                return true;
            }
        }

        return false;
    }

    public void AddPoints(int points)
    {
        // Every report refreshes the display and runs SpawnPlants again.
        totalpoints += points;
        earnedpoints += points;

        UpdatePointsText();
        SpawnPlants();
    }

    private void SpawnPlants()
    {
        
        // Ranges are half-open and don't overlap, so 52 earned points turns on fern1 and lettuce1.
        // Objects stay active once enabled, and SetActive is repeated on every report inside a
        // range.
        if (earnedpoints >= 10 && earnedpoints < 20)
        {
            lettuce0.SetActive(true);
        }
        if (earnedpoints >= 20 && earnedpoints < 25)
        {
            water1.SetActive(true);
        }
        if (earnedpoints >= 25 && earnedpoints < 50)
        {
            bigplant2.SetActive(true);
        }
        if (earnedpoints >= 50 && earnedpoints < 65)
        {
            fern1.SetActive(true);
            lettuce1.SetActive(true);
        }
        if (earnedpoints >= 65 && earnedpoints < 85)
        {
            bigplant3.SetActive(true);
            fern2.SetActive(true);
        }
        if (earnedpoints >= 85 && earnedpoints < 100)
        {
            lettuce2.SetActive(true);
        }
        if (earnedpoints >= 100 && earnedpoints < 120)
        {
            lettuce3.SetActive(true);
        }
        if (earnedpoints >= 120 && earnedpoints < 130)
        {
            bigplant4.SetActive(true);
        }
        if (earnedpoints >= 130 && earnedpoints < 140)
        {
            lettuce4.SetActive(true);
        }
        if (earnedpoints >= 140 && earnedpoints < 150)
        {
            fern3.SetActive(true);
        }
        if (earnedpoints >= 150 && earnedpoints < 160)
        {
            fern4.SetActive(true);
            // Every point report in this range schedules another EndGame call 66 seconds after it.
            Invoke("EndGame", 66f);
        }
    }

    private void EndGame()
    {
        int deadCount = 0;
        int aliveCount = 0;

        // Only plants listed in allplants are counted, each as dead or alive according to isDead.
        foreach (Plant plant in allplants)
        {
            if (plant.isDead)
            {
                deadCount++;
            }
            else
            {
                aliveCount++;
            }
        }

        endgametext1.GetComponent<TextMesh>().text = "" + aliveCount + " plants live";
        endgametext2.GetComponent<TextMesh>().text = "" + deadCount + " plants died";
        endscreen.SetActive(true);
    }

    private void UpdatePointsText()
    {
        pointsText.GetComponent<TextMesh>().text = ""+totalpoints;
    }
}
