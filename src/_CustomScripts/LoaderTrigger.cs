/*
 * When this component wakes, it tells StaticContent.Instance to show its interface, but only if an
 * instance exists.
 */
using UnityEngine;

public class LoaderTrigger : MonoBehaviour 
{
    void Awake()
    {
        if (StaticContent.Instance != null)
        {
            StaticContent.Instance.ShowInterface(true);            
        }
    }

}
