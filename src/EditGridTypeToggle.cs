/*
 * Holds an inspector-set grid type paired with its UI Toggle, exposing both through read-write
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditGridTypeToggle : MonoBehaviour
{
    [SerializeField] private GridTypes gridType;
    [SerializeField] private Toggle toggle;

    public GridTypes GridType { get => gridType; set => gridType = value; }
    public Toggle Toggle { get => toggle; set => toggle = value; }

}
