/*
 * Draws a range indicator for a location point with its own material settings. It shows or hides
 * itself as the active scene changes, hiding outside the scene named TRAVEL and for harvestable
 * points that are not available.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TravelRangeIndicator : MonoBehaviour
{
    [HideInInspector]
    public AbstractLocationPoint locationPoint;
    [SerializeField] private MeshRenderer meshRenderer;

    public void Setup(AbstractLocationPoint locationPoint, float range, Color color, float lineWidth = 1, float noiseTiling = 3)
    {
        SceneManager.activeSceneChanged += ChangedActiveScene;
        // Scale is twice the range on every axis; for example, range 5 gives scale 10.
        transform.localScale = Vector3.one * range * 2;
        this.locationPoint = locationPoint;

        // A new material is assigned so the color and line settings below change this indicator
        // only.
        meshRenderer.material = new Material(meshRenderer.material);
        meshRenderer.material.SetColor("_Color", color);
        meshRenderer.material.SetFloat("_LineWidth", lineWidth);
        meshRenderer.material.SetVector("_NoiseTiling", Vector4.one * noiseTiling);
    }

    public void ModifyRange(float newRange)
    {
        transform.localScale = Vector3.one * newRange * 2;
    }

    private void ChangedActiveScene(Scene current, Scene next)
    {
        if (next.name == "TRAVEL")
        {
            HarvestableLocationPoint locationPoint = this.locationPoint as HarvestableLocationPoint;

            if (locationPoint != null && locationPoint.HarvestState != HarvestableLocationPoint.HarvestStates.Available)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static scene event so it no longer calls into this destroyed
        // component.
        SceneManager.activeSceneChanged -= ChangedActiveScene;
    }
}
