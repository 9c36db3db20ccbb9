/*
 * Holds the header and content texts for one part section; IsExpand reports expanded when the
 * expand button is not active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartElementGUI : MonoBehaviour
{
    public Text HeaderText;
    public Text ContentText;
    public Transform ExpandButton;

    public bool IsExpand()
    {
        return !ExpandButton.gameObject.activeInHierarchy;
    }
}
