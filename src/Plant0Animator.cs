/*
 * Plays a short frame-by-frame animation by showing one child object at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Plant0Animator : MonoBehaviour
{
    public GameObject[] frames;


    public void StartAnimation()
    {
        StartCoroutine(anim());
    }

    private IEnumerator anim()
    {
        frames[1].SetActive(true);
        // Each step, about 0.015 s apart, hides frame i and shows frame i+1. The final line hides
        // frames[16], so 17 frames are needed.
        for (int i = 0; i < frames.Length-1; i++)
        {
            yield return new WaitForSeconds(0.015f);
            frames[i].SetActive(false);
            frames[i+1].SetActive(true);
        }

        yield return new WaitForSeconds(0.05f);

        frames[16].SetActive(false);
    }
}
