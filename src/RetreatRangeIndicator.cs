/*
 * Shows a coloured range marker centred on its parent. Setup scales a unit-diameter mesh to a
 * radius equal to range, and gives the renderer its own material before setting _Color.
 */
using Fusion;
using UnityEngine;

public class RetreatRangeIndicator:  MonoBehaviour
{
    [SerializeField] MeshRenderer meshRenderer;

    public void Setup(float range, Color color)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one * range * 2;        
        meshRenderer.material = new Material(meshRenderer.material);
        meshRenderer.material.SetColor("_Color", color);
        gameObject.SetActive(true);
    }

    
    public void SetVisible(bool isOn)
    {
        gameObject.SetActive(isOn);
    }
}
