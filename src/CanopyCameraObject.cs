/*
 * Gives its ThisCamera to whichever Canopy signals it, by calling that Canopy's canopyCameraSetup.
 */
using UnityEngine;

public class CanopyCameraObject : MonoBehaviour
{
    public Camera ThisCamera;
    Canopy canopyScript;


    public void CanopySignal(GameObject CanopyObject)
    {
        canopyScript = CanopyObject.GetComponent<Canopy>();
        canopyScript.canopyCameraSetup(ThisCamera);
    }
}
