/*
 * Game data center published through the static Inst on Awake; it can also switch on all of its
 * direct child objects at once.
 */
using Databox;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;

public class GameDataCenter : DataCenterDatabox
{
    public static GameDataCenter Inst;

    private void Awake()
    {
        Inst = this;
    }

    public void EnableAllChildManager()
    {
        Transform inTran = transform;

        int childCount = inTran.childCount;

        // Only direct children are activated; deeper descendants keep their own active flags.
        for (int i = 0; i < childCount; i++)
        {
            inTran.GetChild(i).gameObject.SetActive(true);
        }
    }
}
