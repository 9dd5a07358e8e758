/*
 * Fades in floor tiles where settled blocks stand over them by setting each tile material's
 * _Transparency every frame. The tiles are the direct children collected once in Start, and the
 * cells come from the MainBlock found among the parents. While the Gameplay border tutorial shows,
 * a counter that cycles from 1 to 2 scales the fade so it pulses. Pausing outside the tutorial
 * hides every tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloorVizualization : MonoBehaviour {
    List<GameObject> floor;
    MainBlock mainBlock;
    private float tutorialAnimationCounter = 1.0f;

    void Start () {
	    floor = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
            floor.Add(transform.GetChild(i).gameObject);
        mainBlock = GetComponentInParent<MainBlock>();
    }

    void Update()
    {
        if (BaseSceneManager<Gameplay>.Instance.IsShowingBorderTutorial())
        {
            tutorialAnimationCounter += Time.deltaTime;
            if (tutorialAnimationCounter > 2)
                tutorialAnimationCounter = 1;
            
        }
        else
        {
            tutorialAnimationCounter = 1;
        }

        foreach (GameObject tile in floor)
        {
            if(BaseSceneManager<Gameplay>.Instance.IsPaused() && !BaseSceneManager<Gameplay>.Instance.IsShowingBorderTutorial())
            {
                tile.GetComponent<MeshRenderer>().material.SetFloat("_Transparency", 0);
                continue;
            }

            // While blocks are moving, tiles keep their last transparency.
            if (mainBlock.allStopped)
            {
                // Stays 100 when no kinematic cell lies within 0.2 on x and z, which rounds to a
                // fade of 0.
                float minDistance = 100f;
                for(int i = 0; i < mainBlock.Cells.Count; i++)
                {
                    Vector3 tilePos = tile.transform.position;
                    Vector3 cellPos = mainBlock.Cells[i].transform.position;
                    float distX = Mathf.Abs(tilePos.x - cellPos.x);
                    float distZ = Mathf.Abs(tilePos.z - cellPos.z);
                    if (distX < 0.2f && distZ < 0.2f && mainBlock.Cells[i].transform.parent.GetComponent<Block>().isKinematic) // czy ta kostka jest ustawiona
                        minDistance = Mathf.Min(tilePos.y - cellPos.y, minDistance);
                }

                float maxTransparency = 0.75f;
                // Heights step in units of 3.1: 3.1 gives alpha 1 and transparency 0.75, 6.2 gives
                // 0.67 and 0.5, and 12.4 gives 0.
                float alpha = Mathf.Clamp01(1f - (Mathf.Round(minDistance / 3.1f) - 1f) / (maxTransparency * 4));
                alpha = Mathf.Clamp01(alpha * tutorialAnimationCounter);

                tile.GetComponent<MeshRenderer>().material.SetFloat("_Transparency", alpha * maxTransparency);
                if(alpha > 0)
                {
                    BaseSceneManager<Gameplay>.Instance.BorderShown();
                }
            }
        }
    }
}
