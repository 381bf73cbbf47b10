/*
 * Reloads the current scene when this object is left-clicked, restarting the game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReplayOnClick : MonoBehaviour
{
    private void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
