/*
 * Serialized holder that pairs a Unity UI Toggle with the MerchantPlayerOfferSubFilter value it
 * stands for, readable and writable through properties.
 */
using UnityEngine;
using UnityEngine.UI;
public class MerchantPlayerOfferSubFilterToggle : MonoBehaviour
{
    [SerializeField]
    private MerchantPlayerOfferSubFilter filter;
    [SerializeField]
    private Toggle toggle;
    public MerchantPlayerOfferSubFilter Filter { get => filter; set => filter = value; }
    public Toggle Toggle { get =>  toggle; set => toggle = value; }
}
