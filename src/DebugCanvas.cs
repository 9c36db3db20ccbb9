/*
 * Keeps one DebugCanvas in inst: the first to wake claims it, any later one destroys its
 * GameObject in Start, and the DPS group starts hidden.
 */
using UnityEngine;

public class DebugCanvas : MonoBehaviour
{
    public static DebugCanvas inst;

    [SerializeField]
    GameObject dpsGrp;
    [HideInInspector]
    public bool isShowingDps = false;

    private void Awake()
    {
        if (inst != null) return;
        inst = this;
    }

    private void Start()
    {
        if (inst != this) Destroy(this.gameObject);

        ShowDps(false);
    }

    public void ShowDps(bool toShow) 
    { 
        dpsGrp.SetActive(toShow);
        isShowingDps = toShow;
    }
}
