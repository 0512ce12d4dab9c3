/*
 * Activates only the pooled object at the given index and hides every other one; an index outside
 * the pool, such as -1, hides them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageSwitcher : MonoBehaviour {

    public List<GameObject> Pool = new List<GameObject>();

    public void SetState(int state)
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            GameObject obj = Pool[i];
            if (state == i)
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }
}
