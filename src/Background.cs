/*
 * Left clicks on the background tell the plant manager to drop its selection.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    public PlantManager pm;

    void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("BGClicked");
            pm.BGClicked();
        }
    }
}
