/*
 * Serialized pairing of a WarehouseLocationTab value with its UI Toggle, both exposed as
 * read-write properties for other code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WarehouseLocationTabToggle : MonoBehaviour
{
    [SerializeField]
    private WarehouseLocationTab filter;

    [SerializeField]
    private Toggle toggle;

    public WarehouseLocationTab Filter { get => filter; set => filter = value; }

    public Toggle Toggle { get => toggle; set => toggle = value; }
}
