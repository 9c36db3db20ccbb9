/// <summary>
/// Proportional-integral-derivative controller; gives a correction for an error measured once per
/// step.
/// </summary>
public class PIDController
{
    private float proportionalGain = 1f;
    private float integralGain = 0f;
    private float derivativeGain = 0f;

    private float integral;
    private float lastError;

    public float UpdateController(float error, float deltaTime)
    {
        // A zero step (a paused frame) gives the proportional part only.
        if (deltaTime <= 0f)
        {
            return proportionalGain * error;
        }

        integral += error * deltaTime;
        float derivative = (error - lastError) / deltaTime;
        lastError = error;

        return proportionalGain * error + integralGain * integral + derivativeGain * derivative;
    }
}
