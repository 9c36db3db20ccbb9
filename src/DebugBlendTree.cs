/*
 * Debug display that turns values into a rotated steering-wheel graphic and horizontally scaled
 * bars with text labels. Awake publishes the most recently awakened instance through the static
 * inst field, and other code pushes values through the setters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class DebugBlendTree : MonoBehaviour
{
    public static DebugBlendTree inst;

    [SerializeField]
    private Transform steeringWheel;

    [SerializeField]
    private float steerDamp = 1f;

    private float targetWheelRotation;
    private float currentFrameWheelRotation;

    private Queue<float> cacheWheelRotationQueue = new Queue<float>();
    private float averageWheelRotation;
    [SerializeField]
    private int averageNum = 60;

    [SerializeField]
    private Transform bar1;
    [SerializeField]
    private TextMeshProUGUI bar1Val;
    [SerializeField]
    private Transform bar2;
    [SerializeField]
    private TextMeshProUGUI bar2Val;
    [SerializeField]
    private Transform bar3;
    [SerializeField]
    private TextMeshProUGUI bar3Val;
    [SerializeField]
    private Transform bar4;
    [SerializeField]
    private TextMeshProUGUI bar4Val;

    private void Awake()
    {
        inst = this;
    }

    public void SetWheelRotation(float val)
    {
        // The input maps linearly to degrees around the z axis: 1 gives -90 and -0.5 gives 45.
        steeringWheel.localRotation = Quaternion.AngleAxis(val * -90, Vector3.forward);
    }

    public void SetBar1(float val)
    {
        // The value is used directly as x scale, so 0 collapses the bar and a negative value
        // mirrors it. The label shows the unformatted value.
        bar1.localScale = new Vector3(val, 1, 1);
        bar1Val.text = val.ToString();
    }

    public void SetBar2(float val)
    {
        bar2.localScale = new Vector3(val, 1, 1);
        bar2Val.text = val.ToString();
    }

    public void SetBar3(float attempt)
    {
        bar3.localScale = new Vector3(attempt, 1, 1);
        bar3Val.text = attempt.ToString();
    }
}
