/*
 * Publishes the most recently awakened instance as Inst and switches every listed landmass object
 * on or off together.
 */
using UnityEngine;

public class LandmassManager : MonoBehaviour
{
    public static LandmassManager Inst;

    [SerializeField]
    private GameObject[] landmassObjs;

    private void Awake()
    {
        Inst = this;
    }

    public void SetLandmassActive(bool isActive)
    {
        foreach (GameObject go in landmassObjs)
        {
            go.SetActive(isActive);
        }
    }
}
