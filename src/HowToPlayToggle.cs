/*
 * Links a page toggle to its header localization key and tab group.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayToggle : MonoBehaviour
{
    public string subHeaderName;

    public Toggle toggle;

    public int tabGrpIndex;

}
