using UnityEngine;
using UnityEngine.UI;

public class ShipTurningDisplay : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas; 
    [SerializeField]
    private RectTransform handler;
    [SerializeField]
    private Image leftFill;
    [SerializeField]
    private Image rightFill;

    private float handlerXPos;
    private float handlerYPos;
    private float gaugeRadius = 215; // this is the max distance from the center of the handle to the center of the gauge's circular path
    private float handlerZRotation;

    /// <summary>
    /// turning is expected to range from -6 to 6. Each unit rotates the handle 60 degrees, and
    /// |turning| / 6 sets the fill, so 3 gives a half fill and a 180 degree rotation.
    /// </summary>
    public void UpdateTurningSliderValue(float turning)
    {
        handlerZRotation = -turning*60f;
        handler.anchoredPosition = UpdateHandlerPosition(handlerZRotation);
        handler.rotation = Quaternion.Euler(0, 0, handlerZRotation);

        if (turning < 0) // negative turning is towards the left
        {
            leftFill.fillAmount = (-turning / 6f); // magnitude of turning is divided by 6 to get the fillAmount
            rightFill.fillAmount = 0;
        }
        else
        {
            leftFill.fillAmount = 0;
            rightFill.fillAmount = (turning / 6f);
        }

    }

    public void SetRender(bool enable)
    {
        canvas.enabled = enable;
    }


    Vector2 UpdateHandlerPosition(float handlerZRotation)
    {
        // The sign is flipped back, so a positive turn moves the handle to +x, the right side,
        // along the arc.
        handlerZRotation *= -Mathf.Deg2Rad;  //Convert the angle in degrees to radians

        handlerXPos = gaugeRadius * Mathf.Sin(handlerZRotation);  //Calculate the new x axis coords based on the handlerZRotation
        handlerYPos = gaugeRadius * Mathf.Cos(handlerZRotation);  //Calculate the new y axis coords based on the handlerZRotation

        // Shifts y so the position is relative to the handle's anchor rather than the gauge
        // centre.
        handlerYPos = handlerYPos - 99; //Take away the height between the handler's transform and the pivot of the gauge

        return new Vector2 (handlerXPos, handlerYPos);
    }

}
