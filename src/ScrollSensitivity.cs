/*
 * Looks up a ScrollRect on the same GameObject when the component wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollSensitivity : MonoBehaviour
{
    void Awake()
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        if(scrollRect != null)
        {

        }
    }

    

}
