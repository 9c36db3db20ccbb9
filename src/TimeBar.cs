/*
 * Each frame maps the era clock's minute of the day onto a day/night bar. The sun and moon slide
 * between x=140 and x=-140 over each 12-hour half, and the fill fades in from 04:00 to 08:00 and
 * out from 16:00 to 20:00.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeBar : MonoBehaviour
{

    [SerializeField] private Transform sunIcon;
    [SerializeField] private Transform moonIcon;
    [SerializeField] private Image fillBar;

    void Update()
    {
        System.DateTime date = ServerTime.Inst.GetEraDateTime();
        int time = (int)date.TimeOfDay.TotalMinutes;
        if(time <= 720)
        {
            if (time <= 240)
            {
                fillBar.color = new Color(1, 1, 1, 0);
            }
            else if (time <= 480)
            {
                fillBar.color = new Color(1, 1, 1, (time - 240f) / 240f);
            }
            else
            {
                fillBar.color = new Color(1, 1, 1, 1);
            }

            // At 06:00 (360 minutes), per is 0.5, so the sun sits at x=70, the moon at x=-70, and
            // alpha is 0.5.
            float per = (time / 720f);
            sunIcon.localPosition = new Vector3((140 - (per * 140)), 0, 0);
            moonIcon.localPosition = new Vector3(per * -140, 0, 0);
        }
        else
        {
            if (time <= 960)
            {
                fillBar.color = new Color(1, 1, 1, 1);
            }
            else if (time <= 1200)
            {
                fillBar.color = new Color(1, 1, 1, 1 - (time - 960f) / 240f);
            }
            else
            {
                fillBar.color = new Color(1, 1, 1, 0);
            }

            // In the second half the icons swap roles: at 18:00, per is 0.5, so the moon is at
            // x=70 and the sun at x=-70.
            float per = ((time - 720) / 720f);
            sunIcon.localPosition = new Vector3(per * -140, 0, 0);
            moonIcon.localPosition = new Vector3(140 - (per * 140), 0, 0);
        }
    }
}
