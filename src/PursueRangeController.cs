/*
 * Gives this object's PursueRingImage its own copy of the material, so per-instance shader values
 * stay separate, then sets its line width.
 */
using UnityEngine;

public class PursueRangeController : MonoBehaviour
{
    [SerializeField]
    private float lineWidth;


    private PursueRingImage pursueimage;
    private void Start()
    {
        var oriImage = GetComponent<PursueRingImage>();
        var mate = Instantiate(GetComponent<PursueRingImage>().material);
        oriImage.material = mate;

        pursueimage = GetComponent<PursueRingImage>();
        pursueimage.LineWidth = lineWidth;
    }

}
